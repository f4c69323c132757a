/*
 * Uses the same day-range check as DaysToKeepBackupValidation but returns the
 * Validation_DaysToKeepDeviceSoftware message when the check fails.
 */
using Admin.Properties;
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.ValidationRules
{
    public class DaysToKeepLocalFirmwareValidation : IValidator
    {
        public string Validate(object value)
        {
            return DaysRange.IsValid(value) ? null : Resources.Validation_DaysToKeepDeviceSoftware;
        }
    }
}
