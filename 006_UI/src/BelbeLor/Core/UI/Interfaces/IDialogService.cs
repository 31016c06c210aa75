using System;
using System.Threading.Tasks;

namespace BelbeLor.Core.UI.Interfaces
{
    /// <summary>
    /// Shows messages and confirmations to the user.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Asks the user to confirm. The answer is passed to the callback and returned; true means the
        /// confirm button was tapped.
        /// </summary>
        Task<bool> ShowConfirmation(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback);

        /// <summary>
        /// Displays a message dialog.
        /// </summary>
        Task ShowMessage(string message, string title, Action afterHideCallback = null);
    }
}
