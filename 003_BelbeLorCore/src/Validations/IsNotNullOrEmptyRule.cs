/*
 * Rejects null values, and for strings also rejects empty or whitespace-only text, with a default
 * message.
 */
namespace BelbeLor.Core.Validations
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public IsNotNullOrEmptyRule()
        {
            ValidationMessage = "Should not be empty";
        }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }

            // Only strings get the whitespace check. A value type is never null, so, for example,
            // an int 0 passes.
            if (value is string text && string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return true;
        }
    }
}
