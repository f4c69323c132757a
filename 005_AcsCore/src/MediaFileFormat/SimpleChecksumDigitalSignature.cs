using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    ///     Allows both creation and verification of digital signatures.
    /// </summary>
    public static class SimpleChecksumDigitalSignature
    {
        /// <summary>
        ///     Calculates digital signature, or checksum, for <paramref name="mediaFrame" />  specified.
        /// </summary>
        /// <param name="mediaFrame">MediaFrame to calculate checksum for.</param>
        /// <returns>
        ///     Checksum for <paramref name="mediaFrame" />. If <paramref name="mediaFrame" /> is <c>null</c>
        ///     <c>uint.MinValue</c> is returned.
        /// </returns>
        public static uint CalculateDigitalSignature(MediaFrame mediaFrame)
        {
            // A null frame yields 0. VerifyDigitalSignature treats a previous result of 0 as not
            // verified, so such a checksum can never verify.
            uint checksum = 0;
            if (mediaFrame != null)
            {
                // Only the data length and the low 32 bits of the start time ticks feed the
                // checksum; the frame bytes themselves do not.
                checksum = CalculateChecksum(mediaFrame.GetData().Length, checksum);
                checksum = CalculateChecksum(mediaFrame.StartTime.Ticks, checksum);
            }
            return checksum;
        }

        /// <summary>
        ///     Verifies digital signature, or checksum, for MediaFrame.Data specified.
        /// </summary>
        /// <param name="data">Data to calculate checksum for. If <c>null</c> DigitalSignatureResult.NotVerified is returned.</param>
        /// <param name="startTime">Start time of MediaFrame to calculate checksum for. This parameter must be DateTimeKind.Utc.</param>
        /// <param name="previousResult">
        ///     Checksum to use for comparison. For details about how data integrity is achived, see
        ///     CalculateDigitalSignature(MediaFrame mediaFrame).
        /// </param>
        /// <returns>
        ///     DigitalSignatureResult.Consistent if previously calculated checksum equals checksum of data. If <c>data</c> is
        ///     <c>null</c> or <paramref name="previousResult" /> is 0, DigitalSignatureResult.NotVerified is returned.
        /// </returns>
        public static DigitalSignatureResult VerifyDigitalSignature(byte[] data, System.DateTime startTime, uint previousResult)
        {
            if (data == null)
            {
                return DigitalSignatureResult.NotVerified;
            }

            uint checksum = 0;
            checksum = CalculateChecksum(data.Length, checksum);
            checksum = CalculateChecksum(startTime.Ticks, checksum);

            // A stored 0 means checksumming was off, and no comparison is made.
            if (previousResult == 0) // When previousResult == 0, checksum calculation was deactivated
            {
                return DigitalSignatureResult.NotVerified;
            }
            if (checksum == previousResult)
            {
                return DigitalSignatureResult.Consistent;
            }
            return DigitalSignatureResult.Inconsistent;
        }

        private static uint CalculateChecksum(int dataLength, uint checksum)
        {
            uint length = (uint)dataLength;
            for (int index = 0; index < 4; index++)
            {
                int bitLeftShift = index * 8;
                // Takes the bytes least significant first. For length 300 (0x12C) the bytes are
                // 0x2C, 0x01, 0, 0. Starting from 0, the checksum runs 0x2C, 0x75, 0x9F, 0x1A1.
                uint nextByte = (length & (uint)(255 << bitLeftShift)) >> bitLeftShift;
                checksum = ((checksum << 1) | nextByte) ^ checksum;
            }
            return checksum;
        }

        private static uint CalculateChecksum(long startTimeTicks, uint checksum)
        {
            for (int index = 0; index < 4; index++)
            {
                int bitLeftShift = index * 8;
                // Only the low four bytes of the ticks are used. Start times differing by a
                // multiple of 2^32 ticks (about 429.5 s) contribute identically.
                uint nextByte = (uint)((startTimeTicks & (uint)(255 << bitLeftShift)) >> bitLeftShift);
                checksum = ((checksum << 1) | nextByte) ^ checksum;
            }
            return checksum;
        }
    }
}
