namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// What the status bar shows: the busy state and its message.
    /// </summary>
    public interface IStatusViewModel
    {
        bool IsBusy { get; }

        string BusyMessage { get; }
    }
}
