/*
 * Turns a byte count into a short text in binary (1024-based) units. It picks the largest unit the
 * value reaches, divides by that unit, and prints the quotient with 0, 1 or 2 decimals depending
 * on its size, using an invariant-culture decimal point.
 */
using System;
using System.Globalization;

namespace AcsCore.MediaStreaming
{
    static class DataSize
    {
        public const long Kilobyte = 1024;

        public const long Megabyte = Kilobyte * 1024;

        public const long Gigabyte = Megabyte * 1024;

        public const long Terabyte = Gigabyte * 1024;

        public static string GetByteSizeText(long size)
        {
            return GetByteSizeText((ulong)size);
        }

        public static string GetByteSizeText(int size)
        {
            return GetByteSizeText((ulong)size);
        }

        /// <summary>
        /// Example: 1536 is at least one kilobyte but below a megabyte, so 1536 / 1024 = 1.5 is
        /// printed as "1.50 KB". Values under 1024 are printed whole, as "512 B".
        /// </summary>
        public static string GetByteSizeText(ulong size)
        {
            if (size >= Terabyte)
            {
                // Terabyte
                var fraction = size / (double)Terabyte;
                return $"{GetFractionString(fraction)} TB";
            }

            if (size >= Gigabyte)
            {
                // Gigabyte
                var fraction = size / (double)Gigabyte;
                return $"{GetFractionString(fraction)} GB";
            }

            if (size >= Megabyte)
            {
                // Megabyte
                var fraction = size / (double)Megabyte;
                return $"{GetFractionString(fraction)} MB";
            }

            if (size >= Kilobyte)
            {
                // Kilobyte
                var fraction = size / (double)Kilobyte;
                return $"{GetFractionString(fraction)} KB";
            }

            // Byte
            return $"{size} B";
        }

        static string GetFractionString(double d)
        {
            var format = GetFractionFormatString(d);
            return d.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Larger quotients get fewer decimals, so the text stays at about three significant
        /// digits: 150.3 gives "150", 15.3 gives "15.3" and 1.534 gives "1.53".
        /// </summary>
        static string GetFractionFormatString(double d)
        {
            // Avoid rounding errors for big numbers.
            if (d >= 100)
            {
                return "F0";
            }

            if (d >= 10)
            {
                return "F1";
            }

            return "F2";
        }
    }
}
