/*
 * Builds a user's key set and registers it with the backend, driven by InitializeUserEncryption.
 * InitializeSymmetric fills the IV and data key, using the backend's pre-issued key when it has
 * both parts and random bytes otherwise. InitializeRsaKey then creates an RSA pair whose private
 * part is encrypted under that data key. These steps share their results through private fields,
 * so the RSA step must run after the symmetric one. The finished set is saved locally and then
 * uploaded, and a refused upload is raised as ApplicationException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MelriZo.Models.Dtos;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Interfaces;

namespace MelriZo.Services
{
    public class UserEncryptionKeysService : IUserEncryptionKeysService
    {
        private readonly IUserEncryptionKeysDataService userEncryptionKeysDataService;
        private readonly IAppSettings appSettings;
        private readonly IUserDataService userDataService;
        /// <summary>
        /// Serves both as the byte length of a generated data key and as the salt size for every
        /// wrap here, and UserOnboardService passes it when unwrapping, so changing it breaks keys
        /// already stored.
        /// </summary>
        public const int SaltSize = 32;
        private string symmetricIV;
        /// <summary>
        /// Base64 of the raw data key; encryptedDataKey is the same key wrapped with the unlock
        /// phrase, and encryptedRsaPrivateKey is the private RSA XML wrapped with this Base64
        /// string as passcode.
        /// </summary>
        private string symmetricDataKey;
        private string rsaPrivateKey;
        private string rsaPublicKey;
        private string encryptedDataKey;
        private string encryptedRsaPrivateKey;

        public UserEncryptionKeysService(
            IUserEncryptionKeysDataService userEncryptionKeysDataService,
            IAppSettings appSettings,
            IUserDataService userDataService)
        {
            this.userEncryptionKeysDataService = userEncryptionKeysDataService;
            this.appSettings = appSettings;
            this.userDataService = userDataService;
        }

        public async Task InitializeUserEncryption(string unlockPhrase, string recoveryQuestion, string recoveryQuestionAnswer)
        {
            await InitializeSymmetric(unlockPhrase);

            InitializeRsaKey(symmetricDataKey);

            // The recovery answer wraps the same data key under the same IV, giving a second route
            // to the key besides the unlock phrase.
            var dataRecoveryKey = CryptographyHelper.EncryptWithKeyPasscode(recoveryQuestionAnswer, this.symmetricIV, Convert.FromBase64String(this.symmetricDataKey), SaltSize);


            // Settings are written before the upload; a refused upload fails the set-up, so it is
            // done again until the backend holds the keys too.
            await appSettings.StoreEncryptionSettings(symmetricDataKey, symmetricIV, rsaPrivateKey, rsaPublicKey, encryptedDataKey);

            UserEncryptionDataSave data = new UserEncryptionDataSave
            {
                SymmetricDataRecoveryKey = dataRecoveryKey,
                RsaPrivateKey = encryptedRsaPrivateKey,
                SymmetricDataIV = symmetricIV,
                RsaPublicKey = rsaPublicKey,
                SymmetricDataKey = encryptedDataKey,
                RecoveryQuestion = recoveryQuestion,
                SecurityPassCodeVerification = encryptedDataKey
            };

            if (!await this.userEncryptionKeysDataService.StoreEncryptionKeys(data))
            {
                throw new ApplicationException(BelbeLor.Core.Resources.CoreResources.HttpApiError);
            }
        }

        private async Task InitializeSymmetric(string unlockPhrase)
        {
            var key = await this.userEncryptionKeysDataService.LoadPreUserEncryptionKey();

            // The pre-issued Key is Base64: its decoded bytes are wrapped with the unlock phrase,
            // while the Base64 string itself becomes symmetricDataKey.
            if (key?.Key != null && key?.IV != null)
            {
                this.symmetricIV = key.IV;
                this.symmetricDataKey = key.Key;
                this.encryptedDataKey =
                    CryptographyHelper.EncryptWithKeyPasscode(
                        unlockPhrase, symmetricIV,
                        Convert.FromBase64String(key.Key), SaltSize);
            }
            else
            {
                // The IV must come first, because InitializeSymmetricKey wraps the new key with
                // symmetricIV and would otherwise use whatever that field held before.
                InitializeSymmetricIV();
                InitializeSymmetricKey(unlockPhrase);
            }
        }

        private void InitializeRsaKey(string symmetricDataKey)
        {
            try
            {
                using (var rsa = RSA.Create())
                {
                    this.rsaPublicKey = rsa.ToXmlString(false);
                    // ToXmlString(true) includes the private parameters; the XML is encrypted as
                    // UTF-16 bytes, which UserOnboardService reverses with Encoding.Unicode after
                    // decrypting.
                    this.rsaPrivateKey = rsa.ToXmlString(true);

                    this.encryptedRsaPrivateKey = CryptographyHelper.EncryptWithKeyPasscode(
                        symmetricDataKey,
                        this.symmetricIV,
                        Encoding.Unicode.GetBytes(this.rsaPrivateKey),
                        SaltSize);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void InitializeSymmetricIV()
        {
            using (var cryptoProvider = new RNGCryptoServiceProvider())
            {
                // 16 random bytes, kept as a 24-character Base64 string.
                var ivBytes = new byte[16];
                cryptoProvider.GetBytes(ivBytes);

                this.symmetricIV = Convert.ToBase64String(ivBytes);
            }
        }

        private void InitializeSymmetricKey(
            string unlockPhrase)
        {
            using (var cryptoProvider = new RNGCryptoServiceProvider())
            {
                // 32 random bytes form the data key, stored as a 44-character Base64 string, while
                // the raw bytes are what gets wrapped.
                var keyBytes = new byte[UserEncryptionKeysService.SaltSize];
                cryptoProvider.GetBytes(keyBytes);

                this.symmetricDataKey = Convert.ToBase64String(keyBytes);

                this.encryptedDataKey = CryptographyHelper.EncryptWithKeyPasscode(unlockPhrase, this.symmetricIV, keyBytes, UserEncryptionKeysService.SaltSize);
            }
        }

        private byte[] GetRandomSalt()
        {
            using (var cryptoProvider = new RNGCryptoServiceProvider())
            {
                var saltBytes = new byte[UserEncryptionKeysService.SaltSize];
                cryptoProvider.GetBytes(saltBytes);

                return saltBytes;
            }
        }
    }
}
