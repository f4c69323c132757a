/*
 * Reads metadata frames sequentially from a seekable stream that begins with a 4-byte format
 * version, which is read lazily on first use. GetFrame hands each frame to
 * MetadataFileFormatHandler and can skip forward to a start time set by SetStartTime. A file cut
 * off inside a fixed-size field yields a NotCompletedStream end-of-stream frame instead of an
 * exception.
 */
using System;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Extensions.System;

namespace AcsCore.MediaFileFormat.Metadata
{
    public class MetadataFormatReader : IMetadataFormatReader
    {
        private readonly BinaryReader reader;
        private bool isInitialized;
        private uint formatVersion;
        private DateTime latestFrameTime = DateTime.MinValue;
        /// <summary>
        /// Frames earlier than this are skipped; after each returned frame, it becomes that frame's
        /// start time.
        /// </summary>
        private DateTime targetFrameTime = DateTime.MinValue;

        public MetadataFormatReader(BinaryReader reader)
        {
            Parameter.RequiresNotNull(reader);
            Parameter.Requires(reader.BaseStream.CanSeek);

            this.reader = reader;
        }

        public long Position
        {
            get
            {
                // The version is read first, so a position set by a caller is never consumed as
                // the version header.
                InitializeIfNecessary();
                return reader.BaseStream.Position;
            }
            set
            {
                InitializeIfNecessary();
                reader.BaseStream.Position = value;
            }
        }

        public MediaFrame GetFrame()
        {
            InitializeIfNecessary();
            try
            {
                MediaFrame mediaFrame;
                // For example, with target 10:00:05 and frames at 10:00:03, 10:00:04 and 10:00:06,
                // this returns the 10:00:06 frame. The target then moves to 10:00:06, so a later
                // frame stamped earlier is skipped, while one with the same stamp is returned.
                do
                {
                    mediaFrame = MetadataFileFormatHandler.ReadMetadataFrame(reader, formatVersion);
                    latestFrameTime = mediaFrame.StartTime;
                }
                while (latestFrameTime < targetFrameTime);
                targetFrameTime = mediaFrame.StartTime;
                return mediaFrame;
            }
            catch (MediaException mediaException)
            {
                // The handler wraps an EndOfStreamException from a fixed-size read as the inner
                // exception. A short data read has no such inner exception and is rethrown.
                if (mediaException.InnerException is EndOfStreamException)
                {
                    return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.NotCompletedStream);
                }
                else
                {
                    throw;
                }
            }
        }


        public void SetStartTime(DateTime startTime)
        {
            Log.Debug("Set start time {0}", startTime.ToDetailedString());

            targetFrameTime = startTime;
        }

        private void InitializeIfNecessary()
        {
            if (!isInitialized)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            try
            {
                // If this read fails, isInitialized stays false, so the next call tries again from
                // the current stream position.
                formatVersion = reader.ReadUInt32();
            }
            catch (IOException ioe)
            {
                throw new MediaException("Could not read format version.", ioe);
            }
            catch(OperationCanceledException oce)
            {
                throw new MediaException("Could not read format version.", oce);
            }

            Log.Debug("Found media file version {0}", formatVersion);
            isInitialized = true;
        }
    }
}
