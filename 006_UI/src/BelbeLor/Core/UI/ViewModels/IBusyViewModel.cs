namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// A view model that can be busy with a message.
    /// </summary>
    public interface IBusyViewModel
    {
        bool IsBusy { get; set; }

        string BusyMessage { get; set; }
    }
}
