using System;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Makes it possible to request different media frames from a media file.
    /// </summary>
    public class MediaFormatReader : IMediaFormatReader
    {
        private readonly IMediaFileFormatHandler mediaFileFormatHandler;
        private readonly BinaryReader reader;

        private bool isInitialized;
        private MediaFileFormatVersion formatVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFormatReader"/> class.
        /// </summary>
        /// <param name="mediaFileFormatHandler">MediaFileFormatHandler defining the media format to read (version).</param>
        /// <param name="reader">BinaryReader containing the media data.</param>
        public MediaFormatReader(IMediaFileFormatHandler mediaFileFormatHandler, BinaryReader reader)
        {
            Parameter.RequiresNotNull(mediaFileFormatHandler);
            Parameter.RequiresNotNull(reader);

            // Random frame access seeks within the stream, so a forward-only stream cannot be
            // used.
            if (!reader.BaseStream.CanSeek)
            {
                throw new ArgumentException("Input stream must be seekable.", "reader");
            }

            this.mediaFileFormatHandler = mediaFileFormatHandler;
            this.reader = reader;
        }

        /// <summary>
        /// Gets or sets the stream position of the file containing media frames.
        /// Set can only be done with use of values returned by the AddMediaFrame().
        /// </summary>
        public long Position
        {
            get
            {
                InitializeIfNecessary();

                return this.reader.BaseStream.Position;
            }

            set
            {
                // Reading the version header first moves the stream past its first four bytes.
                // Setting the position before this would otherwise be overwritten by the header
                // read.
                InitializeIfNecessary();

                reader.BaseStream.Position = value;
            }
        }

        /// <summary>
        /// Reads a media frame from the file at the provided position in the media file.
        /// </summary>
        /// <param name="offset">Offset in the media file</param>
        /// <returns>Media frame read from file.</returns>
        public StoredMediaFrame GetFrame(long offset)
        {
            this.InitializeIfNecessary();

            // Offsets are absolute from the file start and include the 4-byte version header,
            // which matches the positions returned by the writer.
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);

            return this.mediaFileFormatHandler.ReadFrame(this.reader, this.formatVersion);
        }

        /// <summary>
        /// Reads the next media frame from the media file.
        /// </summary>
        /// <returns>Media frame read from file.</returns>
        public StoredMediaFrame GetFrame()
        {
            this.InitializeIfNecessary();

            return this.mediaFileFormatHandler.ReadFrame(this.reader, this.formatVersion);
        }

        private void InitializeIfNecessary()
        {
            if (!this.isInitialized)
            {
                this.Initialize();
            }
        }

        private void Initialize()
        {
            try
            {
                // The first four bytes of the file hold the format version; they are read once,
                // lazily, from the stream's current position.
                this.formatVersion = (MediaFileFormatVersion)this.reader.ReadUInt32();
            }
            catch (IOException exception)
            {
                throw new MediaException("Could not read format version.", exception);
            }
            catch (OperationCanceledException exception)
            {
                throw new MediaException("Could not read format version.", exception);
            }

            Log.Debug("Found media file version {0}", this.formatVersion);

            this.isInitialized = true;
        }
    }
}
