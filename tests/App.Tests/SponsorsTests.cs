/*
 * Drives the app end to end through the sponsor screens and checks both the view models and what
 * the test server stores. Each test starts an AppSession and reaches an edit page through
 * OpenNewSponsorAsync, which also makes every alert answer yes. The helpers act on the UI thread
 * with AppSession.Do and poll with AppSession.Until. Rows are tapped or held by finding the view
 * bound to an item in the logical tree with Find. Shares, e-mails and dials are read back as files
 * from the session's outbox folder, and Dispose restores the default answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using BelbeLor.Core;
using BelbeLor.Core.UI.Controls;
using MelriZo.Host;
using MelriZo.Services.Interfaces;
using MelriZo.UI.InAppPurchase;
using MelriZo.UI.Main;
using MelriZo.UI.Registration.AppStore;
using MelriZo.UI.Registration.Enter;
using MelriZo.UI.Registration.User;
using MelriZo.UI.Scan;
using MelriZo.UI.Sponsors.Edit;
using MelriZo.UI.Sponsors.Find;
using MelriZo.UI.Sponsors.List;
using MelriZo.UI.Sponsors.View;
using Plugin.Media;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBarcode.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace App.Tests;

public class SponsorsTests : IDisposable
{
    /// <summary>
    /// Fixture image used as the picked logo and compared byte for byte with the uploaded blob and
    /// the re-downloaded copy.
    /// </summary>
    private static readonly string Logo = Path.Combine(AppContext.BaseDirectory, "places", "summit.png");

    [Fact]
    public async Task AManagerFindsABusinessByAddressAddsItAsASponsorAndOpensIt()
    {
        await using var session = await AppSession.Start("manage-sponsors");

        var edit = await OpenNewSponsorAsync(session);

        // Adding the first search result must leave exactly one sponsor record on the server,
        // carrying the found business's place id and name.
        var sponsor = session.ServerHolds("sponsors").Properties().Single().Value;
        Assert.Equal(("place-harbor-lane", "Harbor Lane Insurance"), ((string)sponsor["GooglePlaceId"], (string)sponsor["Name"]));
        Assert.Equal("14 Harbor Lane, Port Alder", edit.Address.Value);
    }

    [Fact]
    public async Task AManagerSavesValidDetailsAndANewLogoWhichIsUploadedAndDownloadedAgain()
    {
        await using var session = await AppSession.Start("manage-sponsors");
        var edit = await OpenNewSponsorAsync(session);
        // This e-mail value must not be saved: after leaving, the stored Email is still null.
        await AppSession.Do(() => edit.Email.Value = "desk@harbor");
        await LeaveAsync(session, edit);
        Assert.Null((string)session.ServerHolds("sponsors").Properties().Single().Value["Email"]);

        edit = await ReopenAsync(session);
        await SaveDetailsAndLogoAsync(session, edit);

        var sponsor = session.ServerHolds("sponsors").Properties().Single().Value;
        Assert.Equal(("555-0100", "desk@harbor.test"), ((string)sponsor["PhoneNumber"], (string)sponsor["Email"]));
        // The server keeps uploaded files under blobs/<sponsor Id>/<PhotoFileName>, so the blob
        // must equal the fixture bytes.
        var blob = Path.Combine(session.ServerData, "blobs", (string)sponsor["Id"], (string)sponsor["PhotoFileName"]);
        Assert.Equal(File.ReadAllBytes(Logo), File.ReadAllBytes(blob));
        Assert.True(File.Exists(Path.Combine(session.AppData, "data", "Files", "sponsorlogo.jpg")));
        // Deleting the local copy named after PhotoFileName, then reopening and selecting tab 1,
        // makes the app fetch the logo again; the new local file must match the fixture.
        File.Delete(Path.Combine(session.AppData, "data", "Files", (string)sponsor["PhotoFileName"]));
        edit = await ReopenAsync(session);
        await SelectTabAsync(session, 1);
        await AppSession.Until(() => edit.Image != null);
        Assert.Equal(File.ReadAllBytes(Logo), File.ReadAllBytes(Path.Combine(session.AppData, "data", "Files", (string)sponsor["PhotoFileName"])));
    }

    [Fact]
    public async Task AManagerAddsAdminsFoundByEmailRemovesOneAndAddsAndEditsLicenceBundlesWithANote()
    {
        await using var session = await AppSession.Start("manage-sponsors");
        // The "N" format gives 32 hex digits without hyphens, so each run signs up an address the
        // server has not seen.
        var other = $"admin-{Guid.NewGuid():N}@example.org";
        await SignUpAsync(session, other);
        var edit = await OpenNewSponsorAsync(session);
        var page = await SelectTabAsync(session, 2);
        await AddAdminAsync(session, edit, session.Email);
        await AddAdminAsync(session, edit, other);

        // Holding the other admin's row removes it; the confirmation is accepted because
        // AnswerAlert now returns true.
        await AppSession.Do(() => Find<SfListView>(Find<AdminUsersView>(page)).HoldRow(edit.AdminUsers.Single(u => u.Email == other)));

        await AppSession.Until(() => edit.AdminUsers.Count == 1);
        // The single admins record holds an array with one entry, the current user's server name.
        Assert.Equal(session.ServerUser().Name, (string)session.ServerHolds("admins").Properties().Single().Value.Single());

        await SelectTabAsync(session, 3);
        await AppSession.Do(() => edit.AddLicenseBundleCommand.Execute(null));
        var bundle = (AddEditLicenseBundleViewModel)(await session.WaitForPage<AddEditLicenseBundlePage>()).BindingContext;
        await AppSession.Do(() => bundle.SaveCommand.Execute(null));
        // Saving an empty bundle shows both messages and stays on the page, so the note can be
        // filled in and the same view model saved again.
        Assert.Equal(("Please add a note.", "Quantity needs to be greater than zero."), (bundle.Comment.ErrorMessage, bundle.Quantity.ErrorMessage));
        await AppSession.Do(() => bundle.Comment.Value = "First order");
        await SaveBundleAsync(session, edit, bundle, 5);
        await AddBundleAsync(session, edit, 3, "Second order");

        // Holding a row opens that bundle for editing. Saving it with 10 replaces the 5, so server
        // and list hold 3 and 10, sorted by Order() to ignore storage order.
        await AppSession.Do(() => Find<SfListView>(Find<LicenseBundleView>(page)).HoldRow(edit.LicenseBundles.Single(b => b.Comment == "First order")));
        bundle = (AddEditLicenseBundleViewModel)(await session.WaitForPage<AddEditLicenseBundlePage>()).BindingContext;
        await SaveBundleAsync(session, edit, bundle, 10);

        Assert.Equal(new[] { 3, 10 }, session.ServerHolds("license-bundles").Properties().Select(b => (int)b.Value["Quantity"]).Order());
        Assert.Equal(new[] { 3, 10 }, edit.LicenseBundles.Select(b => b.Quantity).Order());
    }

    [Fact]
    public async Task ASponsorAdminReservesALicenceScansACustomersIdToRegisterThemAndTheCustomerSeesTheSponsor()
    {
        await using var session = await AppSession.Start("manage-sponsors");
        var customerEmail = $"customer-{Guid.NewGuid():N}@example.org";
        var customer = await SignUpAsync(session, customerEmail);
        var edit = await OpenNewSponsorAsync(session);
        await SelectTabAsync(session, 2);
        await AddAdminAsync(session, edit, session.Email);
        await SelectTabAsync(session, 3);
        await AddBundleAsync(session, edit, 3, "Launch");
        await SaveDetailsAndLogoAsync(session, edit);
        // Kept before the device changes, because the registration URL and the customer's record
        // are checked against it later.
        var sponsorId = edit.Parameter.Id;

        // The app shows the sponsor the manager now administers after signing in again.
        await session.NewDeviceAsync();
        await session.UnlockAsync(AppSession.Passcode);
        await session.WaitForPage<MainPage>();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        await AppSession.Until(() => main.CanRegisterUsers);
        await AppSession.Do(() => main.ShowUserRegistrationQrCodeCommand.Execute(null));
        var registration = await session.WaitForPage<UserRegistrationPage>();
        var qr = (UserRegistrationPageViewModel)registration.BindingContext;
        await AppSession.Until(() => !qr.IsBusy);
        // Opening the QR page reserves one licence; its property name is the licence id that ends
        // the URL, as in <server>/register/<sponsorId>/<licenceId>.
        var reserved = session.ServerHolds("app-licenses").Properties().Single().Name;
        Assert.Equal($"{session.ServerUrl}/register/{sponsorId}/{reserved}", Find<SfBarcode>(registration).Text);
        await AppSession.Do(() => qr.ShareMyUrlCommand.Execute(null));
        // Sharing writes a file matching "*-share-*" in the outbox, and that file must contain the
        // page's URL.
        Assert.Contains(qr.MyUrl, File.ReadAllText(Outbox(session, "share").Single()));

        var navigation = AppIocSetup.Container.Resolve<INavigationService>();
        // Opens the code entry page, starts scanning and feeds the code to the scanner view as a
        // QR result, as if the camera had read it.
        async Task ScanAsync(string code)
        {
            await AppSession.Do(() => navigation.Navigate<EnterRegistrationCodePageViewModel>());
            var scanning = (EnterRegistrationCodePageViewModel)(await session.WaitForPage<EnterRegistrationCodePage>()).BindingContext;
            await AppSession.Do(() => scanning.ScanRegistrationCode.Execute(null));
            var scan = await session.WaitForPage<CustomScanPage>();
            await AppSession.Do(() => Find<ZXingScannerView>(scan).RaiseScanResult(new Result(code, null, null, BarcodeFormat.QR_CODE)));
        }

        await ScanAsync(customer);
        // The scan registers the customer: their user record gains the sponsor id, and a second
        // licence, not the reserved one, gets their id.
        await AppSession.Until(() => (string)session.ServerHolds("users")[customer]["RegisteredSponsorId"] == sponsorId);
        Assert.Equal(customer, (string)session.ServerHolds("app-licenses").Properties().Single(l => l.Name != reserved).Value["UserId"]);

        // A scanned code that is no customer's id takes the last licence and fails with a message.
        await ScanAsync("https://example.org/card");
        // A wait limit of 60 is passed here, larger than the default, for the failing
        // registration.
        await AppSession.Until(() => session.Alerts.Any(a => a.StartsWith(" Registration Error: An error has occurred")), 60);

        // Every licence of the bundle is taken: no code is registered any more.
        await AppSession.Do(() => navigation.Navigate<EnterRegistrationCodePageViewModel>());
        var enter = (EnterRegistrationCodePageViewModel)(await session.WaitForPage<EnterRegistrationCodePage>()).BindingContext;
        await AppSession.Do(() =>
        {
            enter.RegistrationCode.Value = customer;
            enter.ProcessRegistrationCommand.Execute(null);
        });
        await AppSession.Until(() => session.Alerts.Any(a => a.StartsWith("Application License Failure")), 60);
        // Three licences exist, matching the bundle quantity of 3: the reserved one, the
        // customer's and the one taken by the failed scan.
        Assert.Equal(3, session.ServerHolds("app-licenses").Count);

        await AppSession.Do(() => navigation.Navigate<AppStorePageViewModel>());
        var appStore = (AppStorePageViewModel)(await session.WaitForPage<AppStorePage>()).BindingContext;
        await AppSession.Do(() => appStore.ShareAppDownloadCommand.Execute(null));
        // The download link share adds a second share file to the outbox.
        Assert.Equal(2, Outbox(session, "share").Length);

        // The customer's phone: the main menu shows the sponsor and its logo; the sponsor's page mails and dials.
        Environment.SetEnvironmentVariable("MELRIZO_USER_EMAIL", customerEmail);
        await session.NewDeviceAsync();
        await session.OnboardAsync();
        // Onboarding stops on the purchase page; going back without buying leads to Main.
        await AppSession.Do(() => ((InAppPurchasePageViewModel)AppSession.Shown.BindingContext).BackCommand.Execute(null));
        await session.WaitForPage<MainPage>();
        main = await AppSession.ViewModel<MainPageViewModel>();
        // The logo counts as loaded once it is a FileImageSource, and the customer must not see
        // sponsor management.
        await AppSession.Until(() => main.IsSponsorAssigned && main.SponsorLogoImage is FileImageSource);
        Assert.False(main.CanManageSponsors);
        await AppSession.Do(() => main.SponsorLogoTappedCommand.Execute(null));
        var view = (ViewSponsorPageViewModel)(await session.WaitForPage<ViewSponsorPage>()).BindingContext;
        Assert.IsType<FileImageSource>(view.SponsorLogoImage);
        await AppSession.Do(() =>
        {
            view.EmailAgentCommand.Execute(null);
            view.CallAgentCommand.Execute(null);
        });
        // The mail file starts with a To line holding the sponsor e-mail saved earlier, and the
        // dial file holds exactly the saved phone number.
        Assert.StartsWith("To: desk@harbor.test", File.ReadAllText(Outbox(session, "email").Single()));
        Assert.Equal("555-0100", File.ReadAllText(Outbox(session, "dial").Single()));
    }

    /// <summary>
    /// The answers are static, so this resets them after each test: alerts are declined and action
    /// sheets cancelled, and no later test inherits the yes-to-all set by OpenNewSponsorAsync.
    /// </summary>
    public void Dispose()
    {
        HostPlatform.AnswerAlert = args => false;
        HostPlatform.AnswerActionSheet = args => args.Cancel;
    }

    /// <summary>
    /// A manager onboards and subscribes, then on the sponsor list finds the businesses near the phone (none: it has no
    /// location fix) and at Port Alder, adds the first as a sponsor, finds it in the list and opens it. The user says
    /// yes to every question from now on.
    /// </summary>
    private static async Task<EditSponsorPageViewModel> OpenNewSponsorAsync(AppSession session)
    {
        await session.OnboardAsync();
        await session.SubscribeAsync();
        // From here every alert gets yes, and an action sheet picks its destructive button if it
        // has one, else its first button.
        HostPlatform.AnswerAlert = args => true;
        HostPlatform.AnswerActionSheet = args => args.Destruction ?? args.Buttons.First();
        var main = await AppSession.ViewModel<MainPageViewModel>();
        await AppSession.Do(() => main.ManageSponsorsCommand.Execute(null));
        await session.WaitForPage<SponsorsListPage>();
        var list = await AppSession.ViewModel<SponsorsListPageViewModel>();
        await AppSession.Do(() => list.AddSponsorCommand.Execute(null));
        var page = await session.WaitForPage<FindSponsorPage>();
        var find = await AppSession.ViewModel<FindSponsorPageViewModel>();
        // Results for the phone's own location arrive first as an empty list, so the test waits
        // for Result to be set before asserting it empty.
        await AppSession.Until(() => find.Sponsors?.Result != null);
        Assert.Empty(find.Sponsors.Result);
        await AppSession.Do(() =>
        {
            find.ShowSearchCommand.Execute(null);
            find.AddressSearch = "Port Alder";
            find.SearchWithLocationCommand.Execute(null);
        });
        // The address search returns the two businesses in this order; tapping the first adds it
        // and returns to the sponsor list.
        await AppSession.Until(() => find.Sponsors.Result?.Count > 0);
        Assert.Equal(new[] { "Harbor Lane Insurance", "Maple Street Financial" }, find.Sponsors.Result.Select(s => s.Name));
        await TapRowAsync(page, find.Sponsors.Result[0]);
        await session.WaitForPage<SponsorsListPage>();
        return await ReopenAsync(session);
    }

    /// <summary>On the sponsor list: searches "harbor" and taps the one sponsor found.</summary>
    private static async Task<EditSponsorPageViewModel> ReopenAsync(AppSession session)
    {
        var list = await AppSession.ViewModel<SponsorsListPageViewModel>();
        await AppSession.Do(() =>
        {
            list.SearchText = "harbor";
            list.SearchCommand.Execute(null);
        });
        // Both conditions are needed: a count read while the search is still busy may belong to
        // the previous list.
        await AppSession.Until(() => !list.IsBusy && list.Sponsors.Count == 1);
        await TapRowAsync(await session.WaitForPage<SponsorsListPage>(), list.Sponsors[0]);
        await session.WaitForPage<EditSponsorPage>();
        return await AppSession.ViewModel<EditSponsorPageViewModel>();
    }

    /// <summary>Sets a phone and an e-mail, picks the logo from the gallery and leaves the page, which saves.</summary>
    private static async Task SaveDetailsAndLogoAsync(AppSession session, EditSponsorPageViewModel edit)
    {
        // The app moves the picked file into its own folder, as it does with the copy a phone's gallery hands it.
        var picked = Path.Combine(session.AppData, "picked.png");
        // Copying keeps the fixture in place when the app moves the picked file away; File.Copy
        // throws if picked.png already exists.
        File.Copy(Logo, picked);
        ((MediaImplementation)CrossMedia.Current).PickedFiles.Enqueue(picked);
        await AppSession.Do(() =>
        {
            edit.Phone.Value = "555-0100";
            edit.Email.Value = "desk@harbor.test";
            edit.SelectLogoCommand.Execute(null);
        });
        // Leaving before the image is set would save without a logo; the final wait ends once the
        // record gets a PhotoFileName after the upload.
        await AppSession.Until(() => edit.Image != null);
        await LeaveAsync(session, edit);
        await AppSession.Until(() => (string)session.ServerHolds("sponsors").Properties().Single().Value["PhotoFileName"] != null);
    }

    private static async Task LeaveAsync(AppSession session, EditSponsorPageViewModel edit)
    {
        await AppSession.Do(() => edit.BackCommand.Execute(null));
        await session.WaitForPage<SponsorsListPage>();
    }

    /// <summary>
    /// Callers use index 1 for the logo, 2 for admin users and 3 for licence bundles, and read the
    /// view model only after it stops being busy.
    /// </summary>
    private static async Task<EditSponsorPage> SelectTabAsync(AppSession session, int index)
    {
        var page = await session.WaitForPage<EditSponsorPage>();
        await AppSession.Do(() => Find<SfTabView>(page).SelectedIndex = index);
        await AppSession.Until(() => !((EditSponsorPageViewModel)page.BindingContext).IsBusy);
        return page;
    }

    /// <summary>On the admin users tab: searches the user by e-mail in the add popup and taps the one found.</summary>
    private static async Task AddAdminAsync(AppSession session, EditSponsorPageViewModel edit, string email)
    {
        await AppSession.Do(() => edit.AddAdminUserCommand.Execute(null));
        var popup = await session.WaitForPage<AddAdminUserPage>();
        await AppSession.Do(() =>
        {
            Find<ExtendedEntry>(popup).Text = email;
            edit.SearchUsersCommand.Execute(null);
        });
        // Each e-mail must match exactly one user. AdminUsers may still be null, hence the null
        // check with == true.
        await AppSession.Until(() => edit.UserSearchResults.Count == 1);
        await TapRowAsync(popup, edit.UserSearchResults[0]);
        await AppSession.Until(() => edit.AdminUsers?.Any(u => u.Email == email) == true);
    }

    private static async Task AddBundleAsync(AppSession session, EditSponsorPageViewModel edit, int quantity, string note)
    {
        await AppSession.Do(() => edit.AddLicenseBundleCommand.Execute(null));
        var bundle = (AddEditLicenseBundleViewModel)(await session.WaitForPage<AddEditLicenseBundlePage>()).BindingContext;
        await AppSession.Do(() => bundle.Comment.Value = note);
        await SaveBundleAsync(session, edit, bundle, quantity);
    }

    /// <summary>
    /// Waits for the edit page again and for a bundle with both the note and the quantity, so an
    /// edit is seen only once the list shows the new value.
    /// </summary>
    private static async Task SaveBundleAsync(AppSession session, EditSponsorPageViewModel edit, AddEditLicenseBundleViewModel bundle, int quantity)
    {
        await AppSession.Do(() =>
        {
            bundle.Quantity.Value = quantity;
            bundle.SaveCommand.Execute(null);
        });
        await session.WaitForPage<EditSponsorPage>();
        await AppSession.Until(() => edit.LicenseBundles.Any(b => b.Comment == bundle.Comment.Value && b.Quantity == quantity));
    }

    /// <summary>Someone signs up on their own phone: the server makes the account on the first sign-in.</summary>
    private static async Task<string> SignUpAsync(AppSession session, string email)
    {
        // Redirects are off, so the reply's redirect to the app URI is not followed. The request
        // only has to reach the server, which creates the account from login_hint.
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        await http.GetAsync($"{session.ServerUrl}/authorize?client_id=melrizo-app&redirect_uri=app%3A%2F%2Fback&login_hint={Uri.EscapeDataString(email)}");
        // The server user's Name serves as the id: it keys the users collection and fills a
        // licence's UserId.
        return session.ServerUser(email).Name;
    }

    /// <summary>
    /// Outbox files are matched by "-&lt;kind&gt;-" in their names; GetFiles throws if the outbox
    /// folder does not exist.
    /// </summary>
    private static string[] Outbox(AppSession session, string kind) =>
        Directory.GetFiles(Path.Combine(session.AppData, "outbox"), $"*-{kind}-*");

    /// <summary>
    /// The row is assigned inside the polling lambda, so the view found is the one tapped. Its last
    /// recognizer must be a TapGestureRecognizer, or the cast throws.
    /// </summary>
    private static async Task TapRowAsync(Page page, object item)
    {
        View row = null;
        await AppSession.Until(() => (row = Find<View>(page, v => v.BindingContext == item && v.GestureRecognizers.Count > 0)) != null);
        await AppSession.Do(() => ((TapGestureRecognizer)row.GestureRecognizers.Last()).Command.Execute(null));
    }

    /// <summary>
    /// Depth-first search over logical children that returns the root itself if it matches, else
    /// the first match found, else null; for example,
    /// Find&lt;SfListView&gt;(Find&lt;AdminUsersView&gt;(page)) returns the list inside the admin
    /// view.
    /// </summary>
    private static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
        root is T found && (match == null || match(found))
            ? found
            : ((IElementController)root).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(f => f != null);
}
