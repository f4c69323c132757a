/*
 * Holds size constants, with decimal steps of 1000 for bit units and binary steps of 1024 for byte
 * units, which DataSizeToString uses as unit thresholds and divisors.
 */
namespace CA.Core
{
    public static class DataSize
    {
        public const long Kilobit   = 1000L;
        public const long Megabit   = 1000L * 1000L;
        public const long Gigabit   = 1000L * 1000L * 1000L;
        public const long Terabit   = 1000L * 1000L * 1000L * 1000L;

#pragma warning disable PC003 // Bad line length. Max chars 120.
        /// <summary>
        /// Byte units grow by 1024, so Megabyte is 1048576.
        /// </summary>
        public const long Kilobyte  = 1024L;
        public const long Megabyte  = Kilobyte * 1024L;
        public const long Gigabyte  = Megabyte * 1024L;
        public const long Terabyte  = Gigabyte * 1024L;
#pragma warning restore PC003 // Bad line length. Max chars 120.
    }
}
