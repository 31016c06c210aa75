/*
 * Sign-in page state: loading and error flags with a message, plus login and cancel commands.
 */
using System.Windows.Input;

namespace MelriZo.UI.Signin
{
    public interface ISignInPageViewModel
    {
        bool IsLoading { get; set; }
        bool HasError { get; set; }
        string ErrorMessage { get; set; }

        ICommand LoginCommand { get; }

        ICommand CancelCommand { get; }
    }
}
