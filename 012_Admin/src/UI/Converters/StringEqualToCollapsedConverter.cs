/*
 * WPF value converter that hides an element when the bound string equals the converter parameter
 * and shows it otherwise. Comparison is ordinal and therefore case-sensitive. Because it is a
 * MarkupExtension returning itself, XAML can create it inline without a resource entry.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Admin.UI.Converters
{
    class StringEqualToCollapsedConverter : MarkupExtension, IValueConverter
    {
        public StringEqualToCollapsedConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var currentValue = value as string;
            var compareToValue = parameter as string;
            // A null or non-string value or parameter also collapses the element.
            if (currentValue == null || compareToValue == null)
            {
                return Visibility.Collapsed;
            }

            return String.Equals(currentValue, compareToValue, StringComparison.Ordinal) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way conversion only; binding back throws.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
