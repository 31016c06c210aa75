using System.Windows.Input;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// What the error bar shows: the error message and the command that retries.
    /// </summary>
    public interface IErrorViewModel
    {
        bool IsError { get; }

        string ErrorMessage { get; set; }

        bool HasRetryExecuteCommand { get; }

        ICommand RetryExecuteCommand { get; set; }
    }
}
