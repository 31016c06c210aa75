using System.Threading.Tasks;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// A view model told by ViewModelBehavior when its page appears and disappears.
    /// </summary>
    public interface IPageEventsViewModel
    {
        Task PageAppearing();

        Task PageDisappearing();
    }
}
