using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Interfaces;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Key material is available both as async getters and as synchronous properties. The
    /// properties are readable only after Initialize has completed.
    /// </summary>
    public interface IAppSettings : ICoreAppSettings
    {
        /// <summary>
        /// Gets the encryption key.
        /// </summary>
        /// <returns></returns>
        Task<string> GetEncryptionKey();

        /// <summary>
        /// Gets the iv.
        /// </summary>
        /// <returns></returns>
        Task<string> GetIV();

        /// <summary>
        /// Gets or sets a value indicating whether [enable detailed financials].
        /// </summary>
        bool EnableDetailedFinancials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable attorney pro forms].
        /// </summary>
        bool EnableAttorneyProForms { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable insurance pro forms].
        /// </summary>
        bool EnableInsuranceProForms { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable audio help].
        /// </summary>
        bool EnableAudioHelp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [app preview prompt1 shown].
        /// </summary>
        bool AppPreviewPrompt1Shown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [app preview prompt2 shown].
        /// </summary>
        bool AppPreviewPrompt2Shown { get; set; }

        /// <summary>
        /// Gets or sets the security passcode prompt frequency.
        /// </summary>
        /// <value>
        /// The security passcode prompt frequency.
        /// </value>
        string SecurityPasscodePromptFrequency { get; set; }

        /// <summary>
        /// Gets or sets the audio help play status.
        /// </summary>
        /// <value>
        /// The audio help play status.
        /// </value>
        Dictionary<string, int> AudioHelpPlayStatus { get; set; }

        /// <summary>
        /// Gets the IV.
        /// </summary>
        /// <value>
        /// The IV.
        /// </value>
        string IV { get; }

        /// <summary>
        /// Gets the encryption key.
        /// </summary>
        /// <value>
        /// The encryption key.
        /// </value>
        string EncryptionKey { get; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        Task Initialize();

        /// <summary>
        /// Stores the encryption settings.
        /// </summary>
        /// <param name="symmetricKey">The symmetric key.</param>
        /// <param name="symmetricIV">The symmetric iv.</param>
        /// <param name="rsaPublicKey">The RSA public key.</param>
        Task StoreEncryptionSettings(string symmetricKey, string symmetricIV, string rsaPrivateKey, string rsaPublicKey, string symmetricDataKeyPasscodeEncrypted);

        /// <summary>
        /// Stores the reset encryption settings.
        /// </summary>
        /// <param name="symmetricKey">The symmetric key.</param>
        /// <param name="securityPassCodeVerification">The security pass code verification.</param>
        Task StoreResetEncryptionSettings(string symmetricKey, string securityPassCodeVerification);

        /// <summary>
        /// Gets the security pass code verification.
        /// </summary>
        /// <returns></returns>
        Task<string> GetSecurityPassCodeVerification();
    }
}
