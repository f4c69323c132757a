/*
 * Formats a byte count as text in binary units. Sizes of at least 2^30 bytes are shown in GB,
 * sizes of at least 2^20 bytes in MB, and smaller sizes in plain bytes. Fractional values use
 * invariant-culture formatting with fewer decimals as the number grows.
 */
using System.Globalization;
using CA.Core.Text;

namespace Admin.UI.Database
{
    public static class DataSizeConverter
    {
        const long Kilobyte = 1024;
        const long Megabyte = 1024 * 1024;
        const long Gigabyte = 1024 * 1024 * 1024;

        public static string GetByteSizeText(long size)
        {
            if (size >= Gigabyte)
            {
                // Example: 3221225472 bytes divided by 1073741824 gives 3, formatted as "3.00 GB".
                double gigabyte = size / (double)Gigabyte;
                return Format.Text("{0} GB", GetFractionString(gigabyte));
            }

            if (size >= Megabyte)
            {
                double megabyte = size / (double)Megabyte;
                return Format.Text("{0} MB", GetFractionString(megabyte));
            }


            // Anything under 1 MB, including kilobyte-range sizes, is shown as raw bytes; for
            // example, 5000 gives "5000 B".
            return Format.Text("{0} B", size);
        }

        static string GetFractionString(double d)
        {
            return d.ToString(GetFractionFormatString(d), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Precision shrinks with magnitude: 1.5 gives "1.50", 15.26 gives "15.3", 150.7 gives
        /// "151".
        /// </summary>
        static string GetFractionFormatString(double d)
        {
            if (d >= 100)
                return "F0";
            else if (d >= 10)
                return "F1";
            else
                return "F2";
        }
    }
}
