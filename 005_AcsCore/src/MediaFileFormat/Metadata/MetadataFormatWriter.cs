/*
 * Writes a metadata file to a BinaryWriter whose stream starts at position 0, tracking the byte
 * offset of each frame. The 4-byte version header is written and flushed only when the first frame
 * arrives, which is also when FileWritingStarted fires. A writer that never receives a frame
 * leaves its stream empty. MetadataFileFormatHandler does the frame encoding.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata 
{
    public class MetadataFormatWriter : IMetadataFormatWriter
    {
        public event EventHandler<EventArgs> FileWritingStarted;

        private readonly BinaryWriter writer;
        public MetadataFormatWriter(BinaryWriter writer)
        {
            Parameter.RequiresNotNull(writer);

            long position;
            try
            {
                position = writer.BaseStream.Position;
            }
            catch (IOException e)
            {
                throw new MediaException("Stream position could not be read.", e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MediaException("Stream position could not be read.", e);
            }

            // Offsets in CurrentPosition are counted from 0, so the stream must start there.
            if (position != 0)
            {
                throw new ArgumentException("Position of base stream must be 0.", "writer");
            }

            this.writer = writer;

            Asserter.Requires(true);
        }

        public DateTime LastMediaFrameStartTime { get; private set; }

        /// <summary>
        /// Bytes written through this instance, header included, counted rather than read back from
        /// the stream.
        /// </summary>
        public long CurrentPosition { get; private set; }

        public long AddMetadataFrame(MediaFrame mediaFrame)
        {
            // Zero only before the first successful header write, so the header and the event
            // happen once per instance. A failed header write leaves it 0 and is retried on the
            // next frame.
            if (CurrentPosition == 0)
            {
                try
                {
                    writer.Write(MetadataFileFormatHandler.CurrentVersion);
                    writer.Flush();
                }
                catch (IOException e)
                {
                    throw new MediaException("Could not write version number.", e);
                }

                // The length is 4, as UInt32 has size of 4 bytes
                CurrentPosition = 4;

                OnFileWritingStarted();
            }

            long lastPosition = CurrentPosition;
            LastMediaFrameStartTime = mediaFrame.StartTime;
            CurrentPosition += MetadataFileFormatHandler.WriteMetadataFrame(mediaFrame, writer);
            // Returns the offset where this frame starts. For example, a first frame with 100 data
            // bytes returns 4 and moves CurrentPosition to 121; the next frame returns 121.
            return lastPosition;
        }

        public void Flush()
        {
            try
            {
                writer.Flush();
            }
            catch (IOException e)
            {
                throw new MediaException("Could not flush data to output stream.", e);
            }
        }

        protected virtual void OnFileWritingStarted()
        {
            RaiseEvent(FileWritingStarted, EventArgs.Empty);
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
