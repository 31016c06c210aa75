/*
 * View models that implement this expose an asynchronous Load step.
 */
using System.Threading.Tasks;

namespace MelriZo.UI
{
    public interface ILoadViewModel
    {
        Task Load();

    }
}
