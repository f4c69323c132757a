using System.Globalization;

namespace Admin.UI.ValidationRules
{
    internal static class DaysRange
    {
        /// <summary>
        /// A whole number of days from 1 to 1000, as the Validation_DaysToKeep* messages say.
        /// </summary>
        internal static bool IsValid(object value)
        {
            return int.TryParse(value as string, NumberStyles.None, CultureInfo.InvariantCulture, out var days) && days >= 1 && days <= 1000;
        }
    }
}
