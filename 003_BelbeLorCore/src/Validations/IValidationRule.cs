namespace BelbeLor.Core.Validations
{
    /// <summary>
    /// Validation rule interface
    /// </summary>
    /// <typeparam name="T">Type used on validation rule</typeparam>
    public interface IValidationRule<in T>
    {
        /// <summary>
        /// ValidatableObject collects this text for each rule whose Check returns false.
        /// </summary>
        string ValidationMessage { get; set; }

        /// <summary>
        /// Checks a certian rule on a property
        /// </summary>
        /// <param name="value">Instance value</param>
        /// <returns>Returns if rule check was succesfull or not</returns>
        bool Check(T value);
    }
}
