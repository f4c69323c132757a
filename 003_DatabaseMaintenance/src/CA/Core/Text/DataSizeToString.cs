/*
 * Turns a count of bytes or bits into short text in the largest unit the count reaches, such as
 * "1.50 KB" or "12.3 Gbit". Each overload compares the count against the DataSize constants from
 * largest to smallest. It then divides in double and passes the quotient to GetFractionString,
 * which picks the number of decimals from the quotient's size. All formatting uses the invariant
 * culture, so the decimal separator is a period whatever the machine's locale.
 */
using System.Globalization;

namespace CA.Core.Text
{
    public static class DataSizeToString
    {
        /// <summary>
        /// The unchecked cast keeps the bit pattern, so non-negative values pass through unchanged
        /// and -1 becomes 2^64-1, which prints as "16777216 TB".
        /// </summary>
        public static string GetByteSizeText(long size)
        {
            return GetByteSizeText(unchecked((ulong)size));
        }

        /// <summary>
        /// Same cast rule as the long overload; an int is sign-extended first, so negative values
        /// also become very large ulongs.
        /// </summary>
        public static string GetByteSizeText(int size)
        {
            return GetByteSizeText(unchecked((ulong)size));
        }

        /// <summary>
        /// Thresholds are inclusive, so 1023 gives "1023 B" with no decimals and 1024 gives "1.00
        /// KB"; 1536 divides to 1.5 and prints "1.50 KB".
        /// </summary>
        public static string GetByteSizeText(ulong size)
        {
            if (size >= DataSize.Terabyte) // Terabyte
            {
                double sizeInTB = size / (double)DataSize.Terabyte;
                return string.Format(CultureInfo.InvariantCulture, "{0} TB", GetFractionString(sizeInTB));
            }
            else if (size >= DataSize.Gigabyte) // Gigabyte
            {
                double sizeInGB = size / (double)DataSize.Gigabyte;
                return string.Format(CultureInfo.InvariantCulture, "{0} GB", GetFractionString(sizeInGB));
            }
            else if (size >= DataSize.Megabyte) // Megabyte
            {
                double sizeInMB = size / (double)DataSize.Megabyte;
                return string.Format(CultureInfo.InvariantCulture, "{0} MB", GetFractionString(sizeInMB));
            }
            else if (size >= DataSize.Kilobyte) // Kilobyte
            {
                double sizeInKB = size / (double)DataSize.Kilobyte;
                return string.Format(CultureInfo.InvariantCulture, "{0} KB", GetFractionString(sizeInKB));
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} B", size);
            }
        }

        /// <summary>
        /// Uses steps of 1000 rather than 1024, so 2500000 gives 2.5 and prints "2.50 Mbit"; values
        /// below 1000 print as whole bits.
        /// </summary>
        public static string GetBitSizeText(ulong size)
        {
            if (size >= DataSize.Terabit) // Terabit
            {
                double sizeInTbit = size / (double)DataSize.Terabit;
                return string.Format(CultureInfo.InvariantCulture, "{0} Tbit", GetFractionString(sizeInTbit));
            }
            else if (size >= DataSize.Gigabit) // Gigabit
            {
                double sizeInGbit = size / (double)DataSize.Gigabit;
                return string.Format(CultureInfo.InvariantCulture, "{0} Gbit", GetFractionString(sizeInGbit));
            }
            else if (size >= DataSize.Megabit) // Megabit
            {
                double sizeInMbit = size / (double)DataSize.Megabit;
                return string.Format(CultureInfo.InvariantCulture, "{0} Mbit", GetFractionString(sizeInMbit));
            }
            else if (size >= DataSize.Kilobit) // Kilobit
            {
                double sizeInKbit = size / (double)DataSize.Kilobit;
                return string.Format(CultureInfo.InvariantCulture, "{0} Kbit", GetFractionString(sizeInKbit));
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} bit", size);
            }
        }

        private static string GetFractionString(double d)
        {
            return d.ToString(GetFractionFormatString(d), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The decimal count shrinks as the value grows, so results keep about three significant
        /// digits: 123.4 gives "123", 12.34 gives "12.3" and 1.234 gives "1.23". Rounding can reach
        /// the next unit's size, since 1048575 bytes is 1023.999 KB and prints as "1024 KB".
        /// </summary>
        private static string GetFractionFormatString(double d)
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
