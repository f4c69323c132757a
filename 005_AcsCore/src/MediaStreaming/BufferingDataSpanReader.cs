using System;
using Axis.MediaStreaming;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Reader that supports reading DataSpans of any length.
    ///
    /// <para>
    /// It buffers incoming data from its input filter if this
    /// is necessary to meet the requirements of the received read.
    /// In order to keep the latency down, the buffer is not written to in advance. 
    /// </para>
    /// 
    /// <para>
    /// This implementation attempts to avoid copying the data!
    /// </para>
    /// </summary>
    public class BufferingDataSpanReader : IDataSpanReadFilter
    {
        readonly ILog log =
            Log.Create();

        readonly long minimumReadBufferLength;
        IByteReadFilter input;

        byte[] readBuffer;
        uint readBufferContentIndex;
        uint readBufferEmptyIndex;

        /// <param name="minimumReadBufferLength">The minimum size in bytes of the allocated read buffers.</param>
        public BufferingDataSpanReader(uint minimumReadBufferLength = 0)
        {
            log.Debug($"Constructing reader, buffer length: {minimumReadBufferLength}");
            this.minimumReadBufferLength = minimumReadBufferLength;
        }

        public IByteReadFilter Input
        {
            get => input;
            set
            {
                Parameter.RequiresNotNull(value);
                Asserter.Requires(input == null, "Input filter already set.");

                input = value;
            }
        }

        uint AvailableLength => readBufferEmptyIndex - readBufferContentIndex;

        public void Start()
        {
            Asserter.Requires(input != null, "Missing input filter.");

            log.Debug("Start");
            input.Start();

            // Avoid allocation during preroll. The data will be discarded anyway.
            readBuffer = new byte[0];
            readBufferContentIndex = 0;
            readBufferEmptyIndex = 0;
        }

        public DataSpan Read(uint length)
        {
            log.Trace($"Read {length} bytes");

            Asserter.Requires(readBuffer != null, "Filter is not started.");

            // A read that fits between the content index and the end of the current buffer is
            // served from it alone, without copying; bytes not yet read in are fetched into the
            // remaining space.
            if (length <= readBuffer.Length - readBufferContentIndex)
            {
                return ReadSingleSpan(length);
            }

            // With nothing left unread, the old buffer can be dropped and a new one sized for this
            // read allocated, so the result is still a single span.
            if (AvailableLength == 0)
            {
                AllocateReadBuffer(length);
                return ReadSingleSpan(length);
            }

            // The unread tail stays in the old array and is returned as the first span, so it is
            // never copied into the new buffer.
            var firstSpan = new ByteArraySpan(readBuffer, readBufferContentIndex, AvailableLength);

            var lengthToRead = length - AvailableLength;

            // The new buffer holds only the remainder; for example 100 bytes left with a read of
            // 300 allocates at least 200 bytes, and the old array lives on only through the first
            // span.
            AllocateReadBuffer(lengthToRead);

            FillReadBuffer(lengthToRead);

            var secondSpan = new ByteArraySpan(readBuffer, readBufferContentIndex, lengthToRead);
            readBufferContentIndex += lengthToRead;

            return new DataSpan(new[] { firstSpan, secondSpan });
        }

        void AllocateReadBuffer(uint length)
        {
            readBuffer = new byte[GetAllocationSize(length)];
            readBufferContentIndex = 0;
            readBufferEmptyIndex = 0;
        }

        DataSpan ReadSingleSpan(uint length)
        {
            FillReadBuffer(length);

            var span = new ByteArraySpan(readBuffer, readBufferContentIndex, length);
            readBufferContentIndex += length;

            return span;
        }

        void FillReadBuffer(uint length)
        {
            while (AvailableLength < length)
            {
                // Reads as much as fits in the free space, which may bring in more than requested;
                // the extra stays for later reads.
                var bytesRead = (uint)input.Read(
                    readBuffer, (int)readBufferEmptyIndex, readBuffer.Length - (int)readBufferEmptyIndex);

                if (bytesRead == 0)
                {
                    // If no error was thrown in underlying filter, media has ended.
                    // Ensure removal of all references to the read buffer to avoid holding any outstanding media data.
                    // This might be useful if there are several players with their own source reader object
                    // holding references to media data.
                    readBuffer = new byte[0];

                    throw new EndOfMediaException($"No more data available.");
                }

                readBufferEmptyIndex += bytesRead;
            }
        }

        long GetAllocationSize(uint requiredSize)
        {
            // Every allocation is at least the configured minimum, so small reads do not each
            // allocate a new array.
            return Math.Max(requiredSize, minimumReadBufferLength);
        }
    }
}
