using System.Threading.Tasks;

namespace BelbeLor.Core.UI.Interfaces
{
    /// <summary>
    /// Navigation back through the page stack and the popups.
    /// </summary>
    public interface INavigationServiceCore
    {
        /// <summary>
        /// Pops the given number of pages.
        /// </summary>
        Task Pop(int popNumber = 1);

        /// <summary>
        /// Pops every popup.
        /// </summary>
        Task PopPopup();

        /// <summary>
        /// Pops back to the first page.
        /// </summary>
        Task PopToRoot();
    }
}
