/*
 * Checks that a string looks like an email address using a case-insensitive regular expression
 * with a match timeout.
 */
using System.Text.RegularExpressions;

namespace BelbeLor.Core.Validations
{
    public class IsValidEmailRule : IValidationRule<string>
    {
        private const string EmailRegex = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*" +
                       "@" + @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";

        public string ValidationMessage { get; set; }

        public IsValidEmailRule()
        {
            ValidationMessage = "Email is not valid.";
        }

        public bool Check(string value)
        {
            if (value == null)
            {
                return false;
            }

            // Exceeding the 250 ms limit throws RegexMatchTimeoutException instead of returning
            // false.
            var regex = new Regex(EmailRegex, RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(250));
            return regex.IsMatch(value);
        }
    }
}
