/*
 * Methods that download, store, reset and repair user encryption key data. Most return Task<bool>;
 * the two Download calls and LoadPreUserEncryptionKey return DTOs instead.
 */
using MelriZo.Models.Dtos;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IUserEncryptionKeysDataService
    {
        Task<UserEncryptionData> DownloadEncryptionKeys();

        Task<UserEncryptionRecoveryData> DownloadRecoveryKeyData();

        Task<bool> CheckIfEncryptionKeysOnDevice();

        Task<bool> StoreEncryptionKeys(UserEncryptionDataSave data);

        Task<bool> ResetPasscode(UserEncryptionReset data);

        Task<bool> FixRsaPrivateKey(UserEncryptionFixRsaPrivateKey data);

        /// <summary>
        /// Takes raw strings rather than a DTO, unlike the other write methods.
        /// </summary>
        Task<bool> RecoveredKey(string symmetricKey, string rsaPrivateKey, string recoveryToken);

        Task<UserKey> LoadPreUserEncryptionKey();
    }
}
