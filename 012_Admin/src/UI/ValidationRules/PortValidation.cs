/*
 * Checks that text is a port number within a configured range. It returns null when valid and the
 * Validation_Port message otherwise.
 */
using System.Globalization;
using Admin.Properties;
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.ValidationRules
{
    /// <summary>
    /// A whole number from minimum to maximum, both included.
    /// </summary>
    public class PortValidation : IValidator
    {
        private readonly int maximum;
        private readonly int minimum;

        /// <summary>
        /// The maximum comes first. NumberStyles.None allows digits only, so with (65535, 1) "8080"
        /// and "080" pass, while " 80", "+80", "0" and null fail.
        /// </summary>
        public PortValidation(int maximum, int minimum)
        {
            this.maximum = maximum;
            this.minimum = minimum;
        }

        public string Validate(object value)
        {
            return int.TryParse(value as string, NumberStyles.None, CultureInfo.InvariantCulture, out var port) && port >= minimum && port <= maximum
                ? null
                : Resources.Validation_Port;
        }
    }
}
