using System.ComponentModel;

namespace BelbeLor.Core.Validations
{
    public interface IValidity : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the new validity; the implementation shown also raises PropertyChanged for its
        /// results.
        /// </summary>
        bool Validate();
    }
}
