using System;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface ISecurityPasscodeService
    {
        /// <summary>
        /// Prompts for security passcode for decrypt.
        /// </summary>
        /// <param name="completed">The completed.</param>
        void PromptForSecurityPasscodeForDecrypt(Func<bool, string, Task> completed);

        /// <summary>
        /// Prompts for security passcode.
        /// </summary>
        /// <param name="completed">The completed.</param>
        void PromptForSecurityPasscode(Action<bool> completed);
    }
}
