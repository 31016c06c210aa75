/*
 * Keeps app settings in two stores: encryption material in Xamarin.Essentials SecureStorage and
 * user options in Preferences. The store methods write each secret and copy the symmetric key and
 * IV into the IV and EncryptionKey properties. Initialize reloads those two properties from
 * SecureStorage. Feature toggle setters broadcast the new value through MessagingCenter.
 * Audio-help play counts are kept as a JSON dictionary in the SharedKeyName preferences container.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriZo.Services.Interfaces;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Services;

namespace MelriZo.Services
{
    public class AppSettings : CoreAppSettings, IAppSettings, ICryptographyConfig 
    {
        #region Private Constants
        private const string SymmetricDataKey = "SymmetricDataKey";
        private const string SymmetricDataIV = "SymmetricDataIV";
        private const string RsaPrivateKeyName = "RsaPrivateKey";
        private const string RsaPublicKeyName = "RsaPublicKey";
        private const string SecurityPassCodeVerificationName = "SymmetricDataKeyPasscodeEncrypted";
        #endregion

        #region Constructors
        public AppSettings() : base(null)
        {
        }
        #endregion

        #region Public Member        
        /// <summary>
        /// Like the other getters, this yields null when nothing has been stored under the key.
        /// </summary>
        public async Task<string> GetSecurityPassCodeVerification()
        {
            // Get SymmetricDataKeyPasscodeEncrypted (iOS keychain and Android - StoreData)                
            return await SecureStorage.GetAsync(SecurityPassCodeVerificationName);
        }

        public async Task<string> GetEncryptionKey()
        {
            return await SecureStorage.GetAsync(SymmetricDataKey);
        }

        public async Task<string> GetIV()
        {
            return await SecureStorage.GetAsync(SymmetricDataIV);
        }

        public async Task<string> GetRsaPrivateKey()
        {
            return await SecureStorage.GetAsync(RsaPrivateKeyName);
        }

        /// <summary>
        /// Saves the IV and key first and updates each in-memory property right after its write. If
        /// a later SetAsync throws, the values already written stay in place and the remaining
        /// entries keep their old values.
        /// </summary>
        public async Task StoreEncryptionSettings(string symmetricKey, string symmetricIV, string rsaPrivateKey, string rsaPublicKey, string symmetricDataKeyPasscodeEncrypted)
        {
            // iOS keychain and Android - KeyValue
            await SecureStorage.SetAsync(SymmetricDataIV, symmetricIV);
            IV = symmetricIV;
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(SymmetricDataKey, symmetricKey);
            EncryptionKey = symmetricKey;
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(RsaPrivateKeyName, rsaPrivateKey);
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(RsaPublicKeyName, rsaPublicKey);
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(SecurityPassCodeVerificationName, symmetricDataKeyPasscodeEncrypted);
        }

        /// <summary>
        /// Replaces only the symmetric key and the passcode verification value. The IV and RSA keys
        /// written by StoreEncryptionSettings are left as they were, so the new key is used with
        /// the existing IV.
        /// </summary>
        public async Task StoreResetEncryptionSettings(string symmetricKey, string securityPassCodeVerification)
        {
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(SymmetricDataKey, symmetricKey);
            EncryptionKey = symmetricKey;
            // iOS keychain and Android - StoreData
            await SecureStorage.SetAsync(SecurityPassCodeVerificationName, securityPassCodeVerification);
        }
        #endregion

        #region Properties
        public bool EnableDetailedFinancials
        {
            get { return Preferences.Get(nameof(EnableDetailedFinancials), false); }
            set
            {
                Preferences.Set(nameof(EnableDetailedFinancials), value);
                // Subscribers receive this AppSettings instance as sender and the bool value,
                // under a message named after the property; the two Pro form toggles below follow
                // the same pattern.
                MessagingCenter.Send(this, nameof(EnableDetailedFinancials), value);
            }
        }

        public bool EnableInsuranceProForms
        {
            get { return Preferences.Get(nameof(EnableInsuranceProForms), false); }
            set
            {
                Preferences.Set(nameof(EnableInsuranceProForms), value);
                MessagingCenter.Send(this, nameof(EnableInsuranceProForms), value);
            }
        }

        public bool EnableAttorneyProForms
        {
            get { return Preferences.Get(nameof(EnableAttorneyProForms), false); }
            set
            {
                Preferences.Set(nameof(EnableAttorneyProForms), value);
                MessagingCenter.Send(this, nameof(EnableAttorneyProForms), value);
            }
        }

        public string SecurityPasscodePromptFrequency
        {
            // Falls back to "Always" when the option has never been saved.
            get { return Preferences.Get(nameof(SecurityPasscodePromptFrequency), "Always"); }
            set { Preferences.Set(nameof(SecurityPasscodePromptFrequency), value); }
        }

        public bool EnableAudioHelp
        {
            get { return Preferences.Get(nameof(EnableAudioHelp), true); }
            set
            {
                Preferences.Set(nameof(EnableAudioHelp), value);
                if (!value)
                {
                    // Disabling audio help deletes every stored play count, so after it is
                    // re-enabled each clip reads as never played. The toggle itself lives in the
                    // default container, while the counts live under SharedKeyName.
                    Preferences.Remove(nameof(AudioHelpPlayStatus), SharedKeyName);
                }
            }
        }

        public bool AppPreviewPrompt1Shown
        {
            // Unlike the toggles above, the preview prompt flags are kept in the SharedKeyName
            // container.
            get { return Preferences.Get(nameof(AppPreviewPrompt1Shown), false, SharedKeyName); }
            set { Preferences.Set(nameof(AppPreviewPrompt1Shown), value, SharedKeyName); }
        }

        public bool AppPreviewPrompt2Shown
        {
            get { return Preferences.Get(nameof(AppPreviewPrompt2Shown), false, SharedKeyName); }
            set { Preferences.Set(nameof(AppPreviewPrompt2Shown), value, SharedKeyName); }
        }

        public Dictionary<string, int> AudioHelpPlayStatus
        {
            // The empty default deserializes to null, so ?? supplies an empty dictionary. Each get
            // builds a new instance, so edits persist only when the dictionary is assigned back
            // through the setter.
            get
            {
                //Key = Audio Name and Value = The number of times played.
                return JsonConvert.DeserializeObject<Dictionary<string, int>>(Preferences.Get(nameof(AudioHelpPlayStatus), "", SharedKeyName)) ?? new Dictionary<string, int>();
            }
            set
            {
                Preferences.Set(nameof(AudioHelpPlayStatus), JsonConvert.SerializeObject(value), SharedKeyName);
            }
        }

        /// <summary>
        /// Null until Initialize or a store method sets them; the private setters keep every write
        /// inside this class.
        /// </summary>
        public string IV { get; private set; }
        public string EncryptionKey { get; private set; }
        #endregion

        #region ICryptographyConfig Implementation
        public async Task Initialize()
        {
            // Must run after app start before IV or EncryptionKey is read, or both stay null; they
            // are also null if nothing was ever stored.
            IV = await GetIV();
            EncryptionKey = await GetEncryptionKey();
        }
        #endregion
    }
}
