/*
 * Declares the analytics event names and two groups of string constants: fixed file names and
 * identifiers for the application, and message keys naming events such as saves, selections, login
 * outcomes, sync progress, speech input and purchases. Nothing here runs; these are only shared
 * values. ImageHelper uses the two logo file names to decide where logo copies and thumbnails are
 * written.
 */
using Xamarin.Forms;
using System.Net.Http;
using System.Linq;
using System.Runtime.CompilerServices;
using Plugin.Media.Abstractions;


namespace BelbeLor.Core
{
    /// <summary>
    /// Analytics event names.
    /// </summary>
    public enum AnalyticEvents
    {
        /// <summary>
        /// No member has an explicit value, so each takes its position from 0
        /// (EnvironmentConfigLoaded is 0, UserLogin is 1). Inserting or reordering members shifts
        /// the integer of every later member, while appending at the end keeps existing values
        /// unchanged.
        /// </summary>
        EnvironmentConfigLoaded,
        UserLogin,
        UserLogOut,
        StartAddContents,
        AddContentsPhoto,
        AddAgentPhoto,
        DeleteContentsPhoto,
        AddContentsValuePhoto,
        DeleteContentsValuePhoto,
        SaveContents,
        ViewContentsByLocation,
        ViewContentsByPhotos,
        EditContentsPhoto,
        AddContents,
        EditContents,
        ViewLocations,
        ViewRooms,
        ViewCategories,
        DeleteLocation,
        DeleteRoom,
        DeleteContents,
        AddLocation,
        EditLocation,
        SaveLocation,
        AddRoom,
        EditRoom,
        SaveRoom,
        TakePhoto,
        SelectExistingPhoto,
        CallDataApi,
        EditAgent,
        FindAgent,
        ViewAgents,
        ViewSettings,
        ViewHelp,
        SetShowContentsPhotoInList,
        SetPhotoSize,
        SetEnableLocationRoomPhoto,
        SetEnableAttachmentsOnWifi,
        ScanRegistration,
        ShowUserRegistrationQrCode,
        ShowAppDownloadQrCode,
        ViewMyAgent,
        SaveAgent,
        SetEnablePromptForInvoice,
        EnterRegistrationCode,
        ViewInfoList,
        InfoTypeList,
        EditFuneral,
        AddInfo,
        ViewPdf,
        RecordVideo,
        SetEnableDetailedFinancials, 
        SetEnableAudioHelp, 
        SetEnableFileAttachments, 
        SetEnableAttorneyProForms,
        SetSecurityPasscodePromptFrequency,
        SetEnableInsuranceProForms
    }

    public static class ApplicationConstants
    {        
        /// <summary>
        /// Being const, this value is copied into each compiled caller, so changing it needs those
        /// callers rebuilt as well.
        /// </summary>
        public const string  CategoriesId = "categories-contents";
        /// <summary>
        /// ImageHelper.SaveAgentLogo writes the agent logo thumbnail under this fixed name in the
        /// pictures cache folder, replacing any earlier one.
        /// </summary>
        public const string AgentLogoFilename = "agentlogo.jpg";
        /// <summary>
        /// ImageHelper.SaveSponsorLogo copies the chosen picture to this name in pictures storage
        /// and derives the thumbnail name from it.
        /// </summary>
        public const string SponsorLogoFilename = "sponsorlogo.jpg";
    }

    public static class MessageConstants
    {
        /// <summary>
        /// Message keys are plain strings and nothing enforces uniqueness; two constants sharing a
        /// value could not be told apart by code matching on that value.
        /// </summary>
        public const string ContentsSaved = "contents-saved";
        public const string CategorySelectedAddContents = "category-selected-add-contents";
        public const string CategorySelectedEditContents = "category-selected-edit-contents";

        public const string LocationSaved = "location-saved";        
        public const string LocationRoomSelectedAddContents = "location-room-selected-add-contents";
        public const string LocationRoomSelectedEditContents = "location-room-selected-edit-contents";        
        public const string LocationRoomSelectedListContents = "location-room-selected-list-contents";

        public const string RoomSaved = "room-saved";
        
        public const string LoginSuccessMessage = "login-success";
        public const string LogoutSuccessMessage = "logout-success";
        public const string LoginFailMessage = "login-failed";

        public const string HelpContentLoaded = "help-content-loaded";
        public const string LocalDataSaved = "local-data-saved";
        public const string LocalDataFromCloudSaved = "local-data-from-cloud-saved";

        public const string AgentInfoUpdated = "agent-info-updated";
        public const string UserProfileUpdated = "user-profile-updated";
        public const string ImageEditorSaved = "image-editor-saved";
        public const string ContentsEditorSetFocus = "contents-editor-set-focus";
        public const string AgentSynced = "cloud-agent-synced";
        public const string AttachmentSynced = "cloud-attachment-synced";
        public const string StartCloudSync = "start-cloud-sync";
        public const string CloudSyncCompleted = "cloud-sync-compeleted";
        public const string RegistrationConfirmationCodeValidated = "registration-confirmation-code-validated";
        public const string RegistrationSuccessful = "registration-successful";

        public const string SpeechToText = "speech-to-text";
        public const string SpeechToTextEnd = "speech-to-text-end";
        public const string CenterMap = "center-map";
        public const string SponsorLogoUpdated = "sponsor-logo-updated";

        public const string InAppPurchaseCompleted = "in-app-purchase-completed";
        public const string SecurityPasscodeAttemptFailed = "security-passcode-attempt-failed";

        public const string CategoryChanged = "category-changed";
        public const string CategoryCleared = "category-cleared";
    }
}
