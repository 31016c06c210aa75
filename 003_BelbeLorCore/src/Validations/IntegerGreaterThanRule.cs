/*
 * Passes integers that are strictly above a threshold given at construction.
 */
namespace BelbeLor.Core.Validations
{
    public class IntegerGreaterThanRule : IValidationRule<int>
    {
        public string ValidationMessage { get; set; }

        public int GreaterThanValue { get; set; }

        public IntegerGreaterThanRule(int greaterThanValue)
        {
            GreaterThanValue = greaterThanValue;
        }

        public bool Check(int value)
        {
            // Equality fails. With a threshold of 0, a value of 0 gives false and a value of 1
            // gives true.
            if (value <= GreaterThanValue)
            {
                return false;
            }

            return true;
        }
    }
}
