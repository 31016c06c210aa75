/*
 * Shows one sponsor's contact details and logo, and offers commands to email, phone or map that
 * sponsor through Xamarin.Essentials. The sponsor arrives as the page parameter, and
 * OnParameterSet copies its fields into bindable properties. Each command reads those properties
 * only when it runs, so it uses whatever values are set at that moment. A platform feature that is
 * not supported is ignored silently, and any other failure is reported to App Center Crashes
 * instead of escaping the command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Interfaces;

namespace MelriZo.UI.Sponsors.View
{
  public class ViewSponsorPageViewModel : BasePageViewModel<Sponsor>
  {
    /// <summary>
    /// Gives the path of the locally stored logo file that OnParameterSet checks for.
    /// </summary>
    private readonly ICryptoFileStorage fileStorage;
    private string name;
    private string address;
    private string phone;
    private string emailAddress;
    private ImageSource sponsorLogoImage;

    public ViewSponsorPageViewModel(
      INavigationService navigationService,
      IUserDataService userDataService,
      ICryptoFileStorage fileStorage)
    {
      this.fileStorage = fileStorage;
      this.BackCommand = navigationService.BackCommand;
      // An async lambda passed as an Action is fire-and-forget, so any exception not caught inside
      // it would escape the command; both catch blocks must stay.
      this.EmailAgentCommand = new Command(async () =>
      {
        try
        {
          UserBasic currentUser = userDataService.CurrentUser;
          EmailMessage message = new EmailMessage();
          // If there is no current user, ?. yields null and concatenating null adds nothing, so
          // the subject is just the fixed prefix.
          message.Subject = "EZ Estate - " + currentUser?.Name;
          message.Body = "";
          message.To = new List<string>()
          {
            this.EmailAddress
          };
          await Email.ComposeAsync(message);
        }
        catch (FeatureNotSupportedException)
        {
        }
        catch (Exception ex)
        {
          Crashes.TrackError(ex);
        }
      });
      // PhoneDialer.Open is called without await, so this lambda is synchronous and its exceptions
      // are caught directly in the try block.
      this.CallAgentCommand = new Command(() =>
      {
        try
        {
          PhoneDialer.Open(this.Phone);
        }
        catch (FeatureNotSupportedException)
        {
        }
        catch (Exception ex)
        {
          Crashes.TrackError(ex);
        }
      });
      this.MapAgentCommand = new Command(async () =>
      {
        try
        {
          IEnumerable<Location> locations = await Geocoding.GetLocationsAsync(this.Address);
          // Geocoding can return null or an empty sequence; either way location ends up null and
          // no map is opened, so an address that cannot be resolved does nothing visible.
          Location location = (locations != null ? locations.FirstOrDefault() : null);
          if (location != null)
            await Map.OpenAsync(location);
        }
        catch (FeatureNotSupportedException)
        {
        }
        catch (Exception ex)
        {
          Crashes.TrackError(ex);
        }
      });
    }

    public ICommand BackCommand { get; }

    public ICommand EmailAgentCommand { get; }

    public ICommand CallAgentCommand { get; }

    public ICommand MapAgentCommand { get; }

    public ImageSource SponsorLogoImage
    {
      get => this.sponsorLogoImage;
      set
      {
        // The same pattern is used by every property below: PropertyChanged is raised only when
        // the new value differs from the old one, so setting a value equal to the current one does
        // not notify bindings.
        if (object.Equals(value, this.sponsorLogoImage))
          return;
        this.sponsorLogoImage = value;
        this.OnPropertyChanged(nameof (SponsorLogoImage));
      }
    }

    public string Name
    {
      get => this.name;
      set
      {
        if (string.Equals(value, this.name))
          return;
        this.name = value;
        this.OnPropertyChanged(nameof (Name));
      }
    }

    public string Address
    {
      get => this.address;
      set
      {
        if (string.Equals(value, this.address))
          return;
        this.address = value;
        this.OnPropertyChanged(nameof (Address));
      }
    }

    public string Phone
    {
      get => this.phone;
      set
      {
        if (string.Equals(value, this.phone))
          return;
        this.phone = value;
        this.OnPropertyChanged(nameof (Phone));
      }
    }

    public string EmailAddress
    {
      get => this.emailAddress;
      set
      {
        if (string.Equals(value, this.emailAddress))
          return;
        this.emailAddress = value;
        this.OnPropertyChanged(nameof (EmailAddress));
      }
    }

    /// <summary>
    /// Dereferences Parameter without a null check, so it must only run once a sponsor has been
    /// set.
    /// </summary>
    protected override void OnParameterSet()
    {
      this.Name = this.Parameter.Name;
      this.Address = this.Parameter.Address;
      this.Phone = this.Parameter.PhoneNumber;
      this.EmailAddress = this.Parameter.Email;
      // The logo path comes from a fixed file name rather than from the sponsor, so every sponsor
      // shown here gets the same stored logo.
      string pictureFilePath = this.fileStorage.GetPictureFilePath("sponsorlogo.jpg");
      // When no logo file has been stored, an image embedded in the assembly is shown instead, so
      // the image is never left empty.
      if (File.Exists(pictureFilePath))
        this.SponsorLogoImage = ImageSource.FromFile(pictureFilePath);
      else
        this.SponsorLogoImage = ImageSource.FromResource("MelriZo.Resx.sponsor_placeholder.png");
    }
  }
}
