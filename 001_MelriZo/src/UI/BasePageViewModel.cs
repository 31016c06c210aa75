/*
 * Stores a typed page parameter and calls an overridable hook each time a value is assigned.
 */
using MelriZo.Services.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI
{
    public abstract class BasePageViewModel<T> : BaseViewModel, IPageViewModel<T>
    {
        private T parameter;

        public T Parameter
        {
            get => parameter;
            set
            {
                parameter = value;
                // Runs after the field is stored, so overrides read the new value.
                OnParameterSet();
            }
        }
        protected virtual void OnParameterSet()
        {
        }
    }
}
