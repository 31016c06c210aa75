/*
 * Shared base for the profile pages: it holds four validated text fields, fills them from the
 * stored profile and the signed-in user, and writes them back. Derived view models call
 * LoadProfile when the page loads. That must happen before SaveUserProfile, because saving writes
 * into the Profile object that loading creates.
 */
using MelriZo.Models.Dtos;
using MelriZo.Services.Interfaces;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.UserProfile
{
    public abstract class UserProfileEditViewModel : BaseDataPageViewModel
    {
        private readonly IUserProfileDataService userProfileDataService;
        private readonly IUserDataService userDataService;

        /// <summary>
        /// Set by LoadProfile and changed in place by SaveUserProfile; it stays null until the
        /// profile has been loaded.
        /// </summary>
        protected Models.Dtos.UserProfile Profile;

        protected UserProfileEditViewModel(
            IUserProfileDataService userProfileDataService,
            IDialogService dialogService,
            IUserDataService userDataService)
            : base(dialogService)
        {
            this.userProfileDataService = userProfileDataService;
            this.userDataService = userDataService;

            // Each field only requires a non-empty value, and no format is checked for the email,
            // zip code or birthdate.
            Name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Your name is required." });
            PostalCode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Your zip code is required." });
            Email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Your email address is required." });
            Birthdate.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Your birthdate is required."});
        }

        public ValidatableObject<string> Name { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> PostalCode { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> Email { get; } = new ValidatableObject<string>();
        
        public ValidatableObject<string> Birthdate { get; } = new ValidatableObject<string>();

        protected async Task<bool> SaveUserProfile()
        {
            // All four fields are validated before the combined check, so every invalid field gets
            // its state updated, not just the first one.
            Name.Validate();
            Email.Validate();
            Birthdate.Validate();
            PostalCode.Validate();
            if (Name.IsValid && Email.IsValid && Birthdate.IsValid && PostalCode.IsValid)
            {
                Profile.Name = Name.Value;
                Profile.Email = Email.Value;
                Profile.Birthdate = Birthdate.Value;
                Profile.PostalCode = PostalCode.Value;
                // The signed-in user's name is replaced by the single name field, and the middle
                // initial and last name are cleared, so the whole name is kept in FirstName.
                userDataService.CurrentUser.FirstName = Profile.Name;
                userDataService.CurrentUser.MiddleInitial = null;
                userDataService.CurrentUser.LastName = null;
                userDataService.CurrentUser.Email = Profile.Email;
                await userProfileDataService.UpdateProfile(Profile);

                return true;
            }

            return false;
        }

        protected async Task LoadProfile()
        {
            // A user without a stored profile starts from an empty one, so the fields stay empty
            // and a later save fills it in.
            Profile = await userProfileDataService.GetProfile() ?? new Models.Dtos.UserProfile();
            if (string.IsNullOrEmpty(Profile?.Name) && userDataService.CurrentUser.Name != userDataService.CurrentUser.Email)
            {
                Name.Value = userDataService.CurrentUser.Name;
            }
            else
            {
                Name.Value = Profile?.Name;
            }

            // Email falls back to the signed-in user's address when the profile has none, while
            // zip code and birthdate have no fallback.
            Email.Value = string.IsNullOrEmpty(Profile?.Email) ? userDataService.CurrentUser.Email : Profile?.Email;
            PostalCode.Value = Profile?.PostalCode;
            Birthdate.Value = Profile?.Birthdate;
        }
    }
}
