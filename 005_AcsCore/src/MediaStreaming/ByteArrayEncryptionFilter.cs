/*
 * Encrypts each chunk of bytes written to it with AES under one fixed key and forwards it to a
 * single downstream filter as a length prefix followed by the ciphertext. DataSpan writes are
 * handed to DataSpan.WriteTo with this filter's Write as the callback. Start and Stop only log and
 * are not passed on to the output. Output can be assigned once and must be set before the first
 * Write.
 */
using System;
using CA.Core.Security.Cryptography;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using System.Collections.Generic;
using System.Linq;

namespace AcsCore.MediaStreaming
{
    public class ByteArrayEncryptionFilter : IWriteFilter<ByteArraySpan>, IWriteFilter<DataSpan>
    {
        private readonly IAesEncryptionService aesEncryptionService;
        private readonly EncryptionKey encryptionKey;
        private IWriteFilter<ByteArraySpan> output;
        private readonly ILog log = Log.Create();

        public ByteArrayEncryptionFilter(
            IAesEncryptionService aesEncryptionService,
            EncryptionKey encryptionKey)
        {
            Parameter.RequiresNotNull(encryptionKey);

            log.Debug("Constructing");
            this.aesEncryptionService = aesEncryptionService;
            this.encryptionKey = encryptionKey;
        }

        public IWriteFilter<ByteArraySpan> Output
        {
            get => output;

            set
            {
                Parameter.RequiresNotNull(value);
                // Output is write-once: a second assignment fails the assertion, so the downstream
                // filter cannot be swapped while frames are flowing.
                Asserter.Requires(output == null, "Output filter already set.");
                output = value;
            }
        }

        public void Start()
        {
            log.Debug("Start");
        }

        public void Stop()
        {
            log.Debug("Stop");
        }

        public void Write(ByteArraySpan mediaItem)
        {
            log.Trace("{0} bytes", mediaItem.Length);

            mediaItem.WriteTo((IReadOnlyList<byte> data, uint index, uint length) =>
            {
                try
                {
                    // When the chunk is already a byte[] it is passed as is; any other list is
                    // copied with ToArray first.
                    byte[] encryptedData = aesEncryptionService.Encrypt(data as byte[] ?? data.ToArray(), (int)index, (int)length, encryptionKey);
                    // BitConverter.GetBytes(int) gives 4 bytes in the machine's byte order, so a
                    // 48-byte ciphertext goes out as a 4-byte length followed by 48 bytes.
                    byte[] lengthData = BitConverter.GetBytes(encryptedData.Length);

                    // Write data
                    output.Write(lengthData);
                    output.Write(encryptedData);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    // Non-fatal errors from encryption or either output write become a
                    // MediaException; fatal ones pass through unwrapped.
                    throw new MediaException(ex, "Could not write data to stream.");
                }
            });
        }

        public void Write(DataSpan mediaItem)
        {
            mediaItem.WriteTo(Write);
        }
    }
}
