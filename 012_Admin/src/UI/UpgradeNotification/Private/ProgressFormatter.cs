using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Admin.UI.UpgradeNotification.Private
{
    /// <summary>
    /// Formats progress percent smartly.
    /// </summary>
    public class ProgressFormatter
    {
        private const int MaxIncrementPrecision = 5;
        /// <summary>
        /// NaN marks that no progress has been received yet; the first value then keeps the default
        /// increment of 1, which gives zero decimals.
        /// </summary>
        private double lastProgress = double.NaN;
        private double increment = 1;


        /// <summary>
        /// Sends a new percent value to make it able to free format the value.
        /// </summary>
        public void NewProgress(double progress)
        {
            if (!double.IsNaN(lastProgress))
            {
                // Backward steps give an increment of 0 rather than a negative one; rounding to
                // five decimals removes floating-point noise such as 0.1000000000001.
                increment = Math.Round(Math.Max(0, progress - lastProgress), MaxIncrementPrecision);
            }
            lastProgress = progress;
        }

        /// <summary>
        /// Gets the current increment value (last increment).
        /// </summary>
        public double GetIncrement()
        {
            return increment;
        }

        /// <summary>
        /// Gets the recommended precision when the given increment is given.
        /// </summary>
        public static int GetPrecision(double increment)
        {
            // Increments of 1 % or more all need zero decimals, so they are clamped to 1.
            increment = Math.Max(0, Math.Min(1, increment)); // Normalize to range [0,1]

            if (increment < Math.Pow(10, -MaxIncrementPrecision))
            {
                // An increment below 0.00001, including a repeated or backward value, falls back
                // to zero decimals instead of an unbounded precision.
                return 0;
            }
            else
            {
                // Decimals needed to make each step visible: increment 0.25 gives ceil(log10 4) =
                // 1, and 0.004 gives ceil(log10 250) = 3.
                return (int)Math.Ceiling(Math.Log10(1 / increment));
            }
        }

        /// <summary>
        /// Gets the formatting string of <see cref="double.ToString(string)"/> method that corresponds
        /// the given percent format and precision.
        /// </summary>
        public static string GetPercentFormatPattern(int precision, int patternIndex)
        {
            // Default for any pattern index other than 0 to 3.
            var str = "{0:F" + precision + "} %";
            // The indexes follow NumberFormatInfo.PercentPositivePattern: 0 "n %", 1 "n%", 2 "%n",
            // 3 "% n".
            switch (patternIndex)
            {
                case 0:
                    str = "{0:F" + precision + "} %";
                    break;
                case 1:
                    str = "{0:F" + precision + "}%";
                    break;
                case 2:
                    str = "%{0:F" + precision + "}";
                    break;
                case 3:
                    str = "% {0:F" + precision + "}";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Returns the current progress as a formatted string.
        /// </summary>
        public string ToString(CultureInfo cultureInfo)
        {
            var precision = GetPrecision(increment);
            var progress = 0.0;
            if (!double.IsNaN(lastProgress))
            {
                progress = lastProgress;
            }

            // Values above 100 are shown as a flat "100 %" with no decimals.
            if (progress > 100)
            {
                progress = 100;
                precision = 0;
            }

            var pattern = GetPercentFormatPattern(precision, cultureInfo.NumberFormat.PercentPositivePattern);
            // The culture decides both the decimal separator and where the percent sign goes, so
            // 42.5 with precision 1 is "42,5 %" in fr-FR.
            return string.Format(cultureInfo, pattern, progress);
        }
    }
}
