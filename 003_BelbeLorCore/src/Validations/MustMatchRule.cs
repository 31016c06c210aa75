/*
 * Passes when a string equals the current value of another validatable string, as used for
 * confirmation fields.
 */
using System;

namespace BelbeLor.Core.Validations
{
    public class MustMatchRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public int MinimumLength { get; set; }

        private readonly ValidatableObject<string> matchToObject;

        public MustMatchRule(ValidatableObject<string> matchToObject)
        {
            // The other object is kept by reference, so every check reads its latest Value.
            this.matchToObject = matchToObject ?? throw new InvalidOperationException("Match to object cannot be null.");
        }

        public bool Check(string value)
        {
            // This is ordinal string equality, so two nulls match. Changing the other object's
            // value does not revalidate this one.
            if (matchToObject.Value != value)
            {
                return false;
            }

            return true;
        }
    }
}
