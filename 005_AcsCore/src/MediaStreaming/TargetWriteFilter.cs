using System;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Forward node in a media stream that acts on a callback to write data.
    /// </summary>
    public class TargetWriteFilter : IWriteFilter<ByteArraySpan>, IWriteFilter<DataSpan>
    {
        private readonly TargetWriter targetWriter;
        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetWriteFilter"/> class.
        /// </summary>
        /// <param name="targetWriter">
        /// The target writer method.
        /// </param>
        public TargetWriteFilter(TargetWriter targetWriter)
        {
            Parameter.RequiresNotNull(targetWriter, ".ctor");

            log.Debug("Constructing");

            this.targetWriter = targetWriter;
        }

        /// <summary>
        /// Does nothing apart from logging.
        /// </summary>
        public void Start()
        {
            log.Debug("Start");
        }

        /// <summary>
        /// Does nothing apart from logging.
        /// </summary>
        public void Stop()
        {
            log.Debug("Stop");
        }

        /// <summary>
        /// Converts the media item to a byte stream.
        /// </summary>
        /// <param name="mediaItem">
        /// The media item.
        /// </param>
        /// <exception cref="MediaException">Could not write data to target.</exception>
        public void Write(ByteArraySpan mediaItem)
        {
            log.Trace(mediaItem);

            // The callback may run once per chunk of the span; each chunk goes to the target
            // separately.
            mediaItem.WriteTo(
                (data, index, length) => 
                {
                    try
                    {
                        // Non-array chunks are copied to an array first; index and length are cast
                        // to int.
                        targetWriter(data as byte[] ?? data.ToArray(), (int)index, (int)length);
                    }
                    catch (MediaException)
                    {
                        throw;
                    }
                    catch (Exception ex) when (ex.IsNotFatal())
                    {
                        log.Info(ex);
                        // Other non-fatal errors are logged and turned into MediaException, the
                        // one exception type callers of Write need to handle.
                        throw new MediaException(ex, "Could not write data to target.");
                    }
                });
        }

        /// <summary>
        /// Write target with DataSpan.
        /// </summary>
        /// <param name="mediaItem">Media item.</param>
        public void Write(DataSpan mediaItem)
        {
            // A DataSpan is split into ByteArraySpans, each written through the overload above.
            mediaItem.WriteTo(new Action<ByteArraySpan>(Write));
        }
    }
}
