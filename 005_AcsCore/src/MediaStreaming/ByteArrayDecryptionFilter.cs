/*
 * Turns a stream of length-prefixed encrypted packages into plain bytes for callers of
 * Read(buffer, offset, count). Each package is a 4-byte length followed by that many ciphertext
 * bytes, pulled from the Input filter and decrypted with the AES service and key given at
 * construction. When the caller's buffer is smaller than a decrypted package, the rest is held in
 * dataArray and handed out on later reads before another package is fetched. Input must be set
 * once, and Start called, before reading.
 */
using System;
using CA.Core.Security.Cryptography;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaStreaming
{
    public class ByteArrayDecryptionFilter : IByteReadFilter
    {
        /// <summary>
        /// Byte count of the length prefix in front of each package, decoded with
        /// BitConverter.ToUInt32 in the machine's byte order.
        /// </summary>
        private const int IntSize = 4;
        private readonly IAesEncryptionService? aesEncryptionService;
        private readonly EncryptionKey? encryptionKey;

        private IDataSpanReadFilter? input;
        /// <summary>
        /// Decrypted package not yet fully returned; null means the next Read fetches a fresh
        /// package from Input.
        /// </summary>
        private byte[]? dataArray; 

        /// <summary>
        /// Offset in dataArray of the first byte not yet returned to a caller.
        /// </summary>
        private uint dataArrayIndex;

        private readonly ILog log = Log.Create();

        #region Constructors

        public ByteArrayDecryptionFilter(
            IAesEncryptionService? aesEncryptionService,
            EncryptionKey? encryptionKey)
        {
            Parameter.RequiresNotNull(encryptionKey);

            log.Debug("Constructing");

            this.aesEncryptionService = aesEncryptionService;
            this.encryptionKey = encryptionKey;
        }

        #endregion

        #region Properties

        public IDataSpanReadFilter? Input
        {
            get { return input; }
            // May be assigned only once and never to null; a second assignment fails the
            // assertion.
            set
            {
                Parameter.RequiresNotNull(value!);
                Asserter.Requires(input == null, "Input filter already set.");

                input = value;
            }
        }

        #endregion

        /// <summary>
        /// Only valid while dataArray is not null.
        /// </summary>
        private uint NumberAvailableBytes => (uint)dataArray!.Length - dataArrayIndex;

        #region Public methods

        public void Start()
        {
            Asserter.Requires(input != null, "Missing output filter.");

            log.Debug("Start");

            input!.Start();

            // Clearing the held package here drops leftovers from any earlier run, so the first
            // Read after Start always begins with a new package.
            dataArray = null;
            dataArrayIndex = 0;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            Parameter.RequiresNotNull(buffer!);
            Parameter.Requires(offset >= 0);
            Parameter.Requires(count >= 0);
            Parameter.Requires(offset + count <= buffer!.Length);

            log.Trace($"Read request for {count} bytes");

            // One call returns data from at most one package, either held leftovers or a freshly
            // read one, so fewer than count bytes can come back.
            int returnBytes = dataArray == null
                ? ReadWhenEmptyDataArray(buffer, offset, count)
                : ReadWhenAvailableDataArray(buffer, offset, count);

            log.Trace($"{returnBytes} bytes were read");

            return returnBytes;
        }

        byte[] IByteReadFilter.Read()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Private methods

        private int ReadWhenAvailableDataArray (byte[] buffer, int offset, int count)
        {
            // Example: with 70 bytes left, count 100 copies all 70 and clears the held package,
            // while count 30 copies 30 and moves the index on by 30.
            if (count >= NumberAvailableBytes)
            {
                Array.Copy(
                    dataArray!,
                    dataArrayIndex,
                    buffer!,
                    offset,
                    NumberAvailableBytes);

                uint returnBytes = NumberAvailableBytes;

                dataArray = null;
                dataArrayIndex = 0;

                return (int)returnBytes;
            }
            else
            {
                Array.Copy(
                    dataArray!,
                    dataArrayIndex,
                    buffer,
                    offset,
                    count);

                dataArrayIndex += (uint)count;

                return count;
            }
        }

        private int ReadWhenEmptyDataArray(byte[] buffer, int offset, int count)
        {
            DataSpan sizeData = input!.Read(IntSize);

            uint size = BitConverter.ToUInt32(sizeData.ToByteArray(), 0);

            DataSpan packageData = input.Read(size);

            // An empty package yields 0 bytes without calling the decryption service.
            if (packageData.Length == 0)
            {
                return 0;
            }

            byte[] decryptedData = aesEncryptionService!.Decrypt(
                packageData.ToByteArray(),
                encryptionKey!);

            log.Trace($"{decryptedData.Length} bytes were decrypted");

            int numberBytes = Math.Min(count, decryptedData.Length);

            Array.Copy(
                decryptedData,
                0, 
                buffer,
                offset,
                numberBytes);

            // Example: 100 decrypted bytes and count 30 copy 30 and keep the package with index
            // 30; count 0 copies nothing and keeps all 100 with index 0.
            if (count < decryptedData.Length)
            {
                dataArray = decryptedData;
                dataArrayIndex = (uint)numberBytes;
            }
            else
            {
                dataArray = null;
                dataArrayIndex = 0;
            }

            return numberBytes;
        }

        #endregion

    }
}
