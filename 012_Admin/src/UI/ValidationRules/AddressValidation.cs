using System;
using Admin.Properties;
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.ValidationRules
{
    /// <summary>
    /// A host name or an IP address.
    /// </summary>
    public class AddressValidation : IValidator
    {
        public string Validate(object value)
        {
            return Uri.CheckHostName((value as string)?.Trim()) == UriHostNameType.Unknown ? Resources.Validation_IncorrectAddress : null;
        }
    }
}
