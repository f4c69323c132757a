using System;
using System.IO;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Makes it possible to perform multiple frame additions in a media DVR archive file.
    /// </summary>
    public class MediaFormatWriter : IMediaFormatWriter
    {
        private readonly IMediaFileFormatHandler mediaFileFormatHandler;
        private readonly BinaryWriter writer;

        private long currentStreamPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFormatWriter"/> class.
        /// </summary>
        /// <param name="mediaFileFormatHandler">MediaFileFormatHandler defining the media format to write (version).</param>
        /// <param name="writer">BinaryWriter for the media file.</param>
        public MediaFormatWriter(IMediaFileFormatHandler mediaFileFormatHandler, BinaryWriter writer)
        {
            Parameter.RequiresNotNull(mediaFileFormatHandler);
            Parameter.RequiresNotNull(writer);

            long position;
            try
            {
                position = writer.BaseStream.Position;
            }
            catch (IOException exception)
            {
                throw new MediaException("Stream position could not be read.", exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new MediaException("Stream position could not be read.", exception);
            }

            // The version header must be the first bytes of the file, because readers take the
            // version from offset 0.
            if (position != 0)
            {
                throw new ArgumentException("Position of base stream must be 0.", "writer");
            }

            this.mediaFileFormatHandler = mediaFileFormatHandler;

            this.writer = writer;
            try
            {
                writer.Write((uint)mediaFileFormatHandler.CurrentVersion);

                writer.Flush();
            }
            catch (IOException exception)
            {
                throw new MediaException("Could not write version number.", exception);
            }

            // Positions are tracked by the writer itself rather than read from the stream; the
            // 4-byte version header comes first, so the first frame starts at offset 4.
            this.currentStreamPosition = sizeof(uint);
        }

        /// <summary>
        /// Returns the last media frame start time, which has been added. It can be used to calculate
        /// whether or not a new segment is necessary.
        /// </summary>
        public DateTime LastMediaFrameStartTime { get; private set; }

        /// <summary>
        /// Returns the current position of the media file stream. Use for debugging purposes.
        /// </summary>
        public long CurrentPosition
        {
            get
            {
                return this.currentStreamPosition;
            }
        }

        /// <summary>
        /// Adds the provided media frame to the media file being written.
        /// </summary>
        /// <param name="mediaFrame">Media frame to add.</param>
        /// <returns>The start of the media frame in the underlying output stream
        /// which could be used to random access the output stream.</returns>
        public long AddMediaFrame(MediaFrame mediaFrame)
        {
            // The returned offset is where this frame begins, which is the position before its
            // bytes are added. For example, the first frame returns 4.
            long position = this.currentStreamPosition;

            this.LastMediaFrameStartTime = mediaFrame.StartTime;

            var storedMediaFrame = this.mediaFileFormatHandler.ToStoredMediaFrame(mediaFrame);
            // Relies on WriteFrame returning the exact byte count written; any mismatch shifts
            // every later offset.
            this.currentStreamPosition += this.mediaFileFormatHandler.WriteFrame(storedMediaFrame, this.writer);

            return position;
        }

        /// <summary>
        /// Flushes the stream to disk.
        /// </summary>
        public void Flush()
        {
            try
            {
                this.writer.Flush();
            }
            catch (IOException exception)
            {
                throw new MediaException("Could not flush data to output stream.", exception);
            }
        }
    }
}
