/*
 * Wraps a bindable value with an ordered list of rules. Each Value assignment raises
 * PropertyChanged and then runs every rule. The failed rules' messages fill Errors, are joined one
 * per line into ErrorMessage, and decide IsValid, and all three raise change notifications for UI
 * bindings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace BelbeLor.Core.Validations
{
    public class ValidatableObject<T> : BindableObject, IValidity
    {
        /// <summary>
        /// Rules are checked in list order, which is also the order of Errors and of the lines in
        /// ErrorMessage.
        /// </summary>
        public List<IValidationRule<T>> Validations { get; }

        public ObservableCollection<string> Errors { get; }

        private T value;

        /// <summary>
        /// The value of a property that needs to be validate
        /// </summary>
        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                // Validation runs on every assignment, even when the new value equals the old one.
                this.value = value;
                OnPropertyChanged(nameof(Value));
                Validate();
            }
        }

        private bool isValid;

        /// <summary>
        /// Messages of the failed validation rules.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                // The notification is raised only when the text changes. The field starts null, so
                // the first validation always stores and announces a message, even an empty one.
                if (!value.Equals(errorMessage))
                {
                    errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                }
            }
        }

        private string errorMessage;

        /// <summary>
        /// Is vallidate or not flag.
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public ValidatableObject()
        {
            // The object reads as valid until the first validation, even when rules are present.
            isValid = true;
            Errors = new ObservableCollection<string>();
            Validations = new List<IValidationRule<T>>();
        }

        /// <summary>
        /// Validates all rules set on a property of a particular viewmodel.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // The old errors are cleared first, so Errors only ever reflects the latest run.
            Errors.Clear();

            // The query is lazy and is enumerated once by the loop below, so each rule is checked
            // exactly once.
            var errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage);

            var stringBuilder = new StringBuilder();
            int i = 0;

            foreach (var error in errors)
            {
                i++;

                // Separators go only between messages. For example, two failures give "Should not
                // be empty", then a newline, then "At least 8 characters are required."
                if (i > 1)
                {
                    stringBuilder.AppendLine();
                }

                stringBuilder.Append(error);

                Errors.Add(error);
            }

            ErrorMessage = stringBuilder.ToString();

            // IsValid is set on every run and raises PropertyChanged even when the result is
            // unchanged.
            IsValid = !Errors.Any();

            return IsValid;
        }
    }
}
