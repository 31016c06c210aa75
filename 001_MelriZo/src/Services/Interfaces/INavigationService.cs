using Xamarin.Forms;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Pages are mapped to view model types through Register. A view model type has to be
    /// registered before Navigate is called with it.
    /// </summary>
    public interface INavigationService : INavigationServiceCore
    {
        /// <summary>
        /// Gets the back command.
        /// </summary>
        Command BackCommand { get; }

        /// <summary>
        /// Gets the home command.
        /// </summary>
        Command HomeCommand { get; }

        /// <summary>
        /// Registers the specified clear stack.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <typeparam name="TPage">The type of the page.</typeparam>
        /// <param name="clearStack">if set to <c>true</c> [clear stack].</param>
        void Register<TModel, TPage>(bool clearStack = false)
            where TModel : IPageViewModel
            where TPage : Page;

        /// <summary>
        /// Registers the specified clear stack.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <typeparam name="TParam">The type of the param.</typeparam>
        /// <typeparam name="TPage">The type of the page.</typeparam>
        /// <param name="clearStack">if set to <c>true</c> [clear stack].</param>
        void Register<TModel, TParam, TPage>(bool clearStack = false)
            where TModel : IPageViewModel<TParam>
            where TPage : Page;

        /// <summary>
        /// Backs this instance.
        /// </summary>
        void Back();

        /// <summary>
        /// Navigates the specified animate.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        void Navigate<TModel>(bool animate = true) where TModel : IPageViewModel;

        /// <summary>
        /// Navigates the specified parameter.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <typeparam name="TParam">The type of the param.</typeparam>
        /// <param name="param">The parameter.</param>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        void Navigate<TModel, TParam>(TParam param, bool animate = true) where TModel : IPageViewModel<TParam>;
    }
}
