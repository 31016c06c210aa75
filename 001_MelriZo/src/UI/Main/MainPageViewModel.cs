/*
 * Drives the home screen: it builds the category tiles, turns the signed-in user's roles, sponsor
 * and subscription state into bindable properties, and exposes commands that open profile,
 * settings, sponsors, help, privacy policy, purchase and registration screens. The first LoadPage
 * does the heavy work: LoadUI rebuilds the tiles and user and sponsor state on the main thread,
 * cloud sync starts, MessagingCenter subscriptions are added so later settings changes or
 * completed purchases rebuild the UI, and InitializeAppSubscription shows trial prompts and may
 * redirect to purchase. Every property and step reads the current user held by the user data
 * service. Logout clears push identity, logs the event, signs out, then replaces the root page
 * with sign-in.
 */
using Com.OneSignal;
using MelriZo.Resx;
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using MelriZo.UI.InAppPurchase;
using MelriZo.UI.PdfViewer;
using MelriZo.UI.Registration.User;
using MelriZo.UI.Signin;
using MelriZo.UI.Sponsors.Edit;
using MelriZo.UI.Sponsors.List;
using MelriZo.UI.Sponsors.View;
using MelriZo.UI.Tiles;
using MelriZo.UI.Web;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Main
{
	public class MainPageViewModel : BaseDataPageViewModel, IPageViewModel
	{
		private readonly IUserDataService userDataService;
		private readonly ICategoriesService categoriesService;
		private readonly INavigationService navigationService;
		private readonly IAuthenticationService authenticationService;
		private readonly IDialogService dialogService;
		private readonly ICloudSyncService cloudSyncService;
		private readonly IBiometricService biometricService;
		private readonly IAppSettings appSettings;
		private readonly ICryptoFileStorage fileStorage;
		private readonly IAudioHelpService audioHelpService;
		private readonly IRecordsService recordsService;
		private readonly ISecurityPasscodeService securityPasscodeService;
		private readonly IAppAnalyticsService appAnalyticsService;
		private TilesFlexViewModel tiles;
		/// <summary>
		/// Guards LoadPage so tile building, sync start, subscriptions and trial prompts run on the
		/// first appearance only; later appearances only re-send category-cleared and restart audio
		/// help.
		/// </summary>
		private bool alreadyLoaded;
		private bool canManageSponsors;
		private bool isSponsorAssigned;
		private ImageSource sponsorLogoImage;
		private Command openDrawerCommand;
		private string sponsorLogoText;
		private bool canRegisterUsers;
		private bool isAppEnabled;
		/// <summary>
		/// Starts true; the constructor turns it off when no sponsor is known yet, and
		/// UpdateSponsorProperties sets it once the profile is loaded.
		/// </summary>
		private bool showSponsorLogoSection = true;
		private bool canPurchase;

		public MainPageViewModel(IUserDataService userDataService,
			ICategoriesService categoriesService,
			INavigationService navigationService,
			IAuthenticationService authenticationService,
			IDialogService dialogService,
			ICloudSyncService cloudSyncService,
			IBiometricService biometricService,
			IAppSettings appSettings,
			ICryptoFileStorage fileStorage,
			IAudioHelpService audioHelpService,
			IRecordsService recordsService,
			ISecurityPasscodeService securityPasscodeService,
			IAppAnalyticsService appAnalyticsService)
			: base(dialogService)
		{
			this.userDataService = userDataService;
			this.categoriesService = categoriesService;
			this.navigationService = navigationService;
			this.authenticationService = authenticationService;
			this.dialogService = dialogService;
			this.cloudSyncService = cloudSyncService;
			this.biometricService = biometricService;
			this.appSettings = appSettings;
			this.fileStorage = fileStorage;
			this.audioHelpService = audioHelpService;
			this.recordsService = recordsService;
			this.securityPasscodeService = securityPasscodeService;
			this.appAnalyticsService = appAnalyticsService;
			LogoutCommand = new Command(async () => await OnLogout());
			SettingsCommand = new Command(OnSettings);
			ManageSponsorsCommand = new Command(OnManageSponsors);
			ProfileCommand = new Command(() => navigationService.Navigate<UserProfile.Update.UserProfileUpdatePageViewModel>());

			// After a registration the profile is reloaded and sponsor properties refreshed;
			// ContinueWith without options runs the refresh whether the load completed, faulted or
			// was cancelled.
			MessagingCenter.Subscribe<string>(this, "registration-successful", async result =>
			{
				await userDataService.LoadUserProfile(false).ContinueWith(profileLoad => UpdateSponsorProperties());
			});

			// The message's file name payload is ignored; the sponsor is re-read from the current
			// user.
			MessagingCenter.Subscribe<string>(this, "sponsor-logo-updated", fileName => UpdateSponsorProperties());

			// Does nothing when the user has no registered sponsor; users who can manage sponsors
			// get the edit page, everyone else the read-only page, both given the same Sponsor.
			SponsorLogoTappedCommand = new Command(() =>
			{
				if (userDataService.CurrentUser.RegisteredSponsor != null)
				{
					if (CanManageSponsors)
					{
						// Open in edit mode for manage sponsors user.
						navigationService.Navigate<EditSponsorPageViewModel, Sponsor>(userDataService.CurrentUser.RegisteredSponsor);
					}
					else
					{
						// Open in view-only mode...
						navigationService.Navigate<ViewSponsorPageViewModel, Sponsor>(userDataService.CurrentUser.RegisteredSponsor);
					}
				}
			});

			// The base URL comes from the MELRIZO_FILES_URL environment variable, falling back to
			// a built-in host, with /Help.pdf appended. LoadPdfStream is a deferred delegate, so
			// the download happens only when the viewer page calls it.
			HelpCommand = new Command(() =>
			{
				var options = new PdfViewerOptions
				{
					LoadPdfBusyMessage = "Loading help, please wait...",
					LoadPdfErrorMessage = "An unexpected error occurred while loading help."
				};
				options.LoadPdfStream = async () =>
				{
					return await options.LoadPdfFromUrl((Environment.GetEnvironmentVariable("MELRIZO_FILES_URL") ?? "https://files-host.example/public") + "/Help.pdf");
				};

				navigationService.Navigate<PdfViewerPageViewModel, PdfViewerOptions>(options);

				// Navigate to a PdfViewer page, pointing to the help file on server.
			});

			ShowUserRegistrationQrCodeCommand = new Command(() => navigationService.Navigate<UserRegistrationPageViewModel>());


			PrivacyPolicyCommand = new Command(() => navigationService.Navigate<WebViewPageViewModel, string>("https://app-site.example/privacy-policy"));

			PurchaseLicenseCommand = new Command(() => navigationService.Navigate<InAppPurchasePageViewModel>());

			// Initially hide, and remote it until user profiile is loaded...only load it when user has assigned sponsor...
			if (userDataService.CurrentUser?.RegisteredSponsor == null)
			{
				// The null-conditional also covers a moment where no current user exists yet;
				// UpdateSponsorProperties shows the section again when a sponsor with a photo
				// appears.
				ShowSponsorLogoSection = false;
			}
		}

		public ICommand ProfileCommand { get; }
		public ICommand LogoutCommand { get; }
		public ICommand HelpCommand { get; }
		public ICommand SettingsCommand { get; }
		public ICommand PrivacyPolicyCommand { get; }
		public ICommand ManageSponsorsCommand { get; }
		public ICommand SponsorLogoTappedCommand { get; }
		public ICommand PurchaseLicenseCommand { get; }
		public ICommand ShowUserRegistrationQrCodeCommand { get; }

		public bool CanManageSponsors
		{
			get { return canManageSponsors; }
			set
			{
				canManageSponsors = value;
				OnPropertyChanged(nameof(CanManageSponsors));
			}
		}

		public bool ShowSponsorLogoSection
		{
			get { return showSponsorLogoSection; }
			set
			{
				showSponsorLogoSection = value;
				OnPropertyChanged(nameof(ShowSponsorLogoSection));
			}
		}

		public bool CanRegisterUsers
		{
			get { return canRegisterUsers; }
			set
			{
				canRegisterUsers = value;
				OnPropertyChanged(nameof(CanRegisterUsers));
			}
		}

		public string SponsorLogoText
		{
			get { return sponsorLogoText; }
			set
			{
				sponsorLogoText = value;
				OnPropertyChanged(nameof(SponsorLogoText));
			}
		}

		public bool IsSponsorAssigned
		{
			get { return isSponsorAssigned; }
			set
			{
				isSponsorAssigned = value;
				OnPropertyChanged(nameof(IsSponsorAssigned));
			}
		}

		public bool CanPurchase
		{
			get { return canPurchase; }
			set
			{
				canPurchase = value;
				OnPropertyChanged(nameof(CanPurchase));
			}
		}

		/// <summary>
		/// Change notification is raised only when the new source is not Equals to the stored one,
		/// so assigning an equal source does not re-notify.
		/// </summary>
		public ImageSource SponsorLogoImage
		{
			get => sponsorLogoImage;
			set
			{
				if (!value.Equals(sponsorLogoImage))
				{
					sponsorLogoImage = value;
					OnPropertyChanged(nameof(SponsorLogoImage));
				}
			}
		}

		/// <summary>
		/// LoadUI replaces Tiles on every call, so each new instance is handed the current
		/// IsAppEnabled here; otherwise it would not carry the flag.
		/// </summary>
		public TilesFlexViewModel Tiles
		{
			get => tiles;
			set
			{
				tiles = value;
				if (tiles != null)
				{
					tiles.IsAppEnabled = IsAppEnabled;
				}
				OnPropertyChanged(nameof(Tiles));
			}
		}

		public Command OpenDrawerCommand
		{
			get => openDrawerCommand;
			set
			{
				openDrawerCommand = value;
				OnPropertyChanged(nameof(OpenDrawerCommand));
			}
		}

		/// <summary>
		/// Pushes the flag into the current tiles; with the Tiles setter this keeps page and tiles
		/// in step whichever is set first.
		/// </summary>
		public bool IsAppEnabled
		{
			get => isAppEnabled;
			set
			{
				if (!value.Equals(isAppEnabled))
				{
					isAppEnabled = value;
					if (Tiles != null) Tiles.IsAppEnabled = value;
					OnPropertyChanged(nameof(IsAppEnabled));
				}
			}
		}

		/// <summary>
		/// Read straight from the current user with no backing field, so the view sees changes only
		/// through the explicit OnPropertyChanged calls in LoadUI.
		/// </summary>
		public string UserName
		{
			get { return userDataService.CurrentUser.Name; }
		}

		public string UserEmail
		{
			get { return userDataService.CurrentUser.Email; }
		}

		public UserFull User
		{
			get { return userDataService.CurrentUser; }
		}

		/// <summary>
		/// Push identity is cleared and the event logged before sign-out; setting MainPage to a new
		/// SigninPage discards the main navigation stack.
		/// </summary>
		private async Task OnLogout()
		{
			OneSignal.Current.LogoutEmail();
			OneSignal.Current.RemoveExternalUserId();

			appAnalyticsService.LogEvent("user_logout");

			await authenticationService.Logout();

			Application.Current.MainPage = new SigninPage();
		}

		private void OnManageSponsors()
		{
			navigationService.Navigate<SponsorsListPageViewModel>();
		}

		private void OnSettings()
		{
			navigationService.Navigate<Settings.SettingsPageViewModel>();
		}

		protected override async Task LoadPage()
		{
			if (!alreadyLoaded)
			{
				await LoadUI();

				// Sync starts only after the first UI load has finished.
				await cloudSyncService.Start();

				#region EnableDetailedFinancials
				// The flag value is ignored; any change rebuilds the whole UI.
				MessagingCenter.Subscribe<AppSettings, bool>(this, "EnableDetailedFinancials",
				async (sender, detailedFinancialsEnabled) =>
				{
					await LoadUI();
				});
				#endregion

				MessagingCenter.Subscribe<IInAppPurchaseService>(this, "in-app-purchase-completed",
				async (service) =>
				{
					// AppEnabled is re-read before rebuilding so the new tiles receive the updated
					// flag through the Tiles setter.
					IsAppEnabled = User.Features.AppEnabled;

					await LoadUI();
				});

				// Trial prompts and a possible purchase redirect come last, after the UI is built
				// and sync has started.
				await InitializeAppSubscription();
			}

			// Sent on every appearance, not just the first.
			MessagingCenter.Send(string.Empty, "category-cleared");
			audioHelpService.AutoPlayPage("Main", true, "Main_Alternate");

			alreadyLoaded = true;
		}

		public override async Task PageDisappearing()
		{
			audioHelpService.Stop(false);
			await Task.CompletedTask;
		}

		private async Task LoadUI()
		{
			// CanPurchase is true for trial users or when days remaining is not above zero: a paid
			// user with 12 days gets false, with 0 days true.
			await Device.InvokeOnMainThreadAsync(async () => {
				// Load the tiles collection
				CanPurchase = userDataService.CurrentUser.IsTrial || !(userDataService.CurrentUser.SubscriptionDaysRemaining > 0);

				Tiles = new TilesFlexViewModel(categoriesService, navigationService, recordsService, dialogService, userDataService, appAnalyticsService);
				Tiles.Initialize();

				await categoriesService.UpdateCount();

				// The biometric prompt is awaited inside the main-thread block, so user and
				// sponsor fields update only after the user answers it.
				await biometricService.AskUserToUseBiometric();

				LoadUserInfo();
				UpdateSponsorProperties();
				OnPropertyChanged(nameof(UserName));
				OnPropertyChanged(nameof(UserEmail));
			});
			
			// Records last use as Unix seconds in string form, sent after the main-thread work
			// completes.
			OneSignal.Current.SendTag("last_used", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
		}

		private async Task InitializeAppSubscription()
		{
			IsAppEnabled = User.Features.AppEnabled;

			// At 3 days or fewer the prompt shows on every launch; from 4 to 10 it shows once
			// (Prompt2 flag); above 10 once (Prompt1 flag). Example: first launch at 15 days shows
			// it, 14 days nothing, 9 days shows it, then each launch from 3 days down.
			if (User.IsTrial)
			{
				// If it is the first time user is using the app, activate message, otherwise only display message after every 3 days
				bool show = false;

				// When just a day or two is remaining,
				if (User.SubscriptionDaysRemaining <= 3)
				{
					show = true;
				}
				else if (User.SubscriptionDaysRemaining <= 10 && !appSettings.AppPreviewPrompt2Shown)
				{
					show = true;
					appSettings.AppPreviewPrompt2Shown = true;
				}
				else if (!appSettings.AppPreviewPrompt1Shown)
				{
					show = true;
					appSettings.AppPreviewPrompt1Shown = true;
				}

				// Exactly 1 day uses the one-day text, more than 1 the formatted count, and 0 or
				// below the expired text and title.
				if (show)
				{
					// Check whether trial is over...
					if (User.SubscriptionDaysRemaining == 1)
					{
						await dialogService.ShowMessage(AppResources.PreviewOneDayRemainingMessage, AppResources.AppPreviewTitle);
					}
					else if (User.SubscriptionDaysRemaining > 1)
					{
						await dialogService.ShowMessage(string.Format(AppResources.PreviewRemaingMessage, User.SubscriptionDaysRemaining), AppResources.AppPreviewTitle);
					}
					else
					{
						// Preview period ending
						await dialogService.ShowMessage(AppResources.PreviewExpiredMessage, AppResources.PreviewExpiredTitle);
					}
				}
			}

			// Redirect user to in-app purchase screen when not subscribed
			if (!IsAppEnabled)
			{
				// Applies to trial and paid users alike whenever AppEnabled is false.
				navigationService.Navigate<InAppPurchasePageViewModel>();
			}
		}

		private void LoadUserInfo()
		{
			if (User != null)
			{
				// Managing sponsors needs manage-sponsors or super-admin; registering users also
				// needs a registered sponsor and additionally allows sponsor-admin.
				CanManageSponsors = User.Roles.Contains("manage-sponsors") || User.Roles.Contains("super-admin");

				if (User.RegisteredSponsor != null)
				{
					CanRegisterUsers =
						User.Roles.Contains("manage-sponsors") ||
						User.Roles.Contains("sponsor-admin") ||
						User.Roles.Contains("super-admin");
				}
			}
		}

		private void UpdateSponsorProperties()
		{
			// Tags the push identity with the sponsor id so notifications can be targeted per
			// sponsor.
			if (User?.RegisteredSponsor != null)
			{
				// Set (Onesignal) tag for user site / sponsor
				OneSignal.Current.SendTag("sponsor_id", User.RegisteredSponsor.Id);

				// Visible only when the sponsor has a photo file name; the image itself comes from
				// the fixed local file sponsorlogo.jpg, with the embedded placeholder used when
				// that file is absent.
				ShowSponsorLogoSection = !string.IsNullOrEmpty(User.RegisteredSponsor.PhotoFileName);
				IsSponsorAssigned = User.RegisteredSponsor != null;
				SponsorLogoText = "";

				string filePath = fileStorage.GetPictureFilePath("sponsorlogo.jpg");
				if (File.Exists(filePath))
				{
					SponsorLogoImage = ImageSource.FromFile(filePath);
				}
				else
				{
					// Use placeholder image...
					SponsorLogoImage = ImageSource.FromResource("MelriZo.Resx.sponsor_placeholder.jpg");
				}
			}
			else
			{
				ShowSponsorLogoSection = false;
			}
		}
	}
}
