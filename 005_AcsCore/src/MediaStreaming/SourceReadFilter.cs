/*
 * Adapts a SourceReader delegate to the byte read filter interface and wraps non-fatal failures in
 * MediaException. After EndStreaming, reads return 0 bytes, which the caller treats as end of
 * media. The optional end and abort callbacks are passed on.
 */
using System;
using Axis.MediaStreaming;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace AcsCore.MediaStreaming
{
    public class SourceReadFilter : IByteReadFilter
    {
        const long DefaultReadBufferLength = 16384;

        readonly ILog log =
            Log.Create();

        readonly SourceReader sourceReader;
        readonly Action endStreaming;
        readonly Action abortStreaming;

        bool hasEndedStreaming;

        public SourceReadFilter(
            SourceReader sourceReader, Action endStreaming = null, Action abortStreaming = null)
        {
            Parameter.RequiresNotNull(sourceReader);

            log.Debug($"Constructing");

            this.sourceReader = sourceReader;
            this.endStreaming = endStreaming;
            this.abortStreaming = abortStreaming;
        }

        public void Start()
        {
            log.Debug("Start");
            hasEndedStreaming = false;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // Start clears this flag, so a filter can be read again after it has been ended.
            if (hasEndedStreaming)
            {
                return 0;
            }

            uint bytesRead;

            try
            {
                bytesRead = (uint)sourceReader(buffer, offset, count);
            }
            catch (MediaException)
            {
                throw;
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                throw new MediaException(e, "Could not read data from source.");
            }

            log.Trace($"{bytesRead} bytes were read from source");

            // Caller throws end of media if 0 bytes are read (ByteReadFilter interface).
            return (int)bytesRead;
        }

        public byte[] Read()
        {
            // Reads at most 16384 bytes and returns an array trimmed to the count read, so an
            // ended stream yields an empty array.
            var buffer = new byte[DefaultReadBufferLength];

            var bytesRead = Read(buffer, 0, buffer.Length);

            var result = new byte[bytesRead];

            Array.Copy(buffer, result, bytesRead);

            return result;
        }

        public void EndStreaming()
        {
            log.Debug("End streaming");

            // Set before the callback, so reads that start after this point return 0.
            hasEndedStreaming = true;

            endStreaming?.Invoke();
        }

        public void AbortStreaming()
        {
            log.Debug("Abort streaming");

            // Unlike EndStreaming, this does not set hasEndedStreaming, so later reads still call
            // the source.
            abortStreaming?.Invoke();
        }
    }
}
