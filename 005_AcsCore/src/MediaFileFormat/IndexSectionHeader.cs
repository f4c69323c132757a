using System;
using System.IO;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Section header of index section in .acsm 
    /// </summary>
    public class IndexSectionHeader
    {
        private DateTime startTime;
        private DateTime stopTime;
        private bool isDirty;
        private long frameHeadersOffset;
        private long nextSectionOffset;

        /// <summary>
        /// Gets the section header size as serialized in the index file.
        /// </summary>
        public static long Size
        {
            // 8 bytes each for start and stop ticks, 1 for the dirty flag, and 8 each for the two
            // offsets, giving 33 bytes. This must match what Write emits.
            get { return 8L + 8L + 1L + 8L + 8L; } // End time and start time + dirty ind + 2*long
        }

        /// <summary>
        /// Gets or sets the start time of IndexSectionHeader.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startTime;
            }

            set
            {
                startTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the end time of IndexSectionHeader.
        /// </summary>
        public DateTime StopTime
        {
            get
            {
                return stopTime;
            }

            set
            {
                stopTime = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the section is dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                isDirty = value;
            }
        }

        /// <summary>
        /// Gets or sets the the position of the FrameHeadersOffset in the IndexSectionHeader.
        /// </summary>
        public long FrameHeadersOffset
        {
            get
            {
                return frameHeadersOffset;
            }

            set
            {
                frameHeadersOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the position of the next IndexSectionHeader.
        /// </summary>
        public long NextSectionOffset
        {
            get
            {
                return nextSectionOffset;
            }

            set
            {
                nextSectionOffset = value;
            }
        }

        /// <summary>
        /// Writes the IndexSectionHeader to output.
        /// </summary>
        /// <param name="writer">A writer to write the section to.</param>
        public void Write(BinaryWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The field order here is the on-disk layout and must stay the same as in
            // ReadVersion0And1.
            try
            {
                // Times are stored as raw Ticks, so DateTimeKind is not kept and reads back as
                // Unspecified.
                writer.Write(startTime.Ticks);
                writer.Write(stopTime.Ticks);
                writer.Write(isDirty);
                writer.Write(frameHeadersOffset);
                writer.Write(nextSectionOffset);
            }
            catch (IOException exception)
            {
                throw new MediaException("Could not write index section header.", exception);
            }
        }

        /// <summary>
        /// Reads the IndexSectionHeader from input.
        /// </summary>
        /// <param name="reader">A reader to read the section from.</param>
        /// <param name="version">A version containing a layout of the IndexSectionHeader.</param>
        public void Read(BinaryReader reader, uint version)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Versions 0 and 1 share one layout; any later version is rejected rather than read
            // wrongly.
            if (version <= 1)
            {
                ReadVersion0And1(reader);
            }
            else
            {
                throw IndexFileFormatHandler.CreateUnsupportedVersionException(version);
            }
        }

        private void ReadVersion0And1(BinaryReader reader)
        {
            try
            {
                StartTime = new DateTime(reader.ReadInt64());
                StopTime = new DateTime(reader.ReadInt64());
                // Sets the field directly, which has the same effect as the property setter
                // because the setter has no logic.
                this.isDirty = reader.ReadBoolean();
                FrameHeadersOffset = reader.ReadInt64();
                NextSectionOffset = reader.ReadInt64();
            }
            catch (IOException exception)
            {
                throw new MediaException("Could not read index section header.", exception);
            }
        }
    }
}
