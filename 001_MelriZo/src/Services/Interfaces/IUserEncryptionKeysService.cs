/*
 * Sets up user encryption from an unlock phrase and a recovery question and answer.
 */
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IUserEncryptionKeysService
    {
        Task InitializeUserEncryption(string unlockPhrase, string recoveryQuestion, string recoveryQuestionAnswer);
    }
}
