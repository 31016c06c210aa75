namespace BelbeLor.Core.Validations
{
    /// <summary>
    /// Check returns false when the value fails the rule; ValidationMessage is the text to show the
    /// user.
    /// </summary>
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
