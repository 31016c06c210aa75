/*
 * Requires a string to have at least a given number of characters. The message is built with that
 * number at construction.
 */
using System;

namespace BelbeLor.Core.Validations
{
    public class MinimumLengthRequiredRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public int MinimumLength { get; set; }

        public MinimumLengthRequiredRule(int minimumLength)
        {
            // Only zero is rejected here.
            if (minimumLength == 0)
            {
                throw new InvalidOperationException("Minimum length shoudl be greater than zero");
            }

            // The message captures the constructor value, so setting MinimumLength later does not
            // update it.
            ValidationMessage = $"At least {minimumLength} characters are required.";
            MinimumLength = minimumLength;
        }

        public bool Check(string value)
        {
            // With a minimum of 8, a null or 7-character string fails and an 8-character string
            // passes.
            if (value == null || value.Length < MinimumLength)
            {
                return false;
            }

            return true;
        }
    }
}
