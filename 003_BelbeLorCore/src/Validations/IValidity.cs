using System.ComponentModel;

namespace BelbeLor.Core.Validations
{
    public interface IValidity : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by validation code to show whether the current value passed its rules.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Returns the new validity; ValidatableObject also raises PropertyChanged for its
        /// results.
        /// </summary>
        bool Validate();
    }
}
