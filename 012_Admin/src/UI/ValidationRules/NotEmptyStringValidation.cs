/*
 * Rejects null, non-string and whitespace-only values with the message given at construction. Any
 * other value returns null, meaning valid.
 */
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.ValidationRules
{
    public class NotEmptyStringValidation : IValidator
    {
        private readonly string message;

        public NotEmptyStringValidation(string message)
        {
            this.message = message;
        }

        public string Validate(object value)
        {
            return string.IsNullOrWhiteSpace(value as string) ? message : null;
        }
    }
}
