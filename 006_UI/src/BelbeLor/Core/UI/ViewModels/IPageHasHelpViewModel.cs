using System.Threading.Tasks;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// A view model whose page shows help once it has appeared.
    /// </summary>
    public interface IPageHasHelpViewModel
    {
        Task ShowHelp();
    }
}
