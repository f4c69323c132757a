using System;
using System.Linq;
using Admin.Properties;
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.ValidationRules
{
    /// <summary>
    /// An empty text, or a comma separated list of addresses; '*' may stand for any part, as in *.example.com.
    /// </summary>
    public class UrlsValidation : IValidator
    {
        public string Validate(object value)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var valid = text.Split(',')
                .Select(address => address.Trim().Replace("*", "x"))
                .All(address => Uri.CheckHostName(address) != UriHostNameType.Unknown);
            return valid ? null : Resources.ValidationRuleMessage_EnterMultipleValidAddresses;
        }
    }
}
