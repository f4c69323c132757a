/*
 * Appends an index to a seekable stream as a chain of sections, each a section header followed by
 * frame headers written back to back. StartSection writes a version value and file header if this
 * writer has not yet written a section; otherwise it seeks back and sets the previous section's
 * NextSectionOffset. AddFrame then appends frames, and CloseSection rewrites the current header in
 * place. The in-memory current and last section headers are the state that these seek-back
 * rewrites persist. Calls must follow the order StartSection, any number of AddFrame, then
 * CloseSection, which the State field enforces.
 */
using System;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Used for writing to an index format stream.
    /// </summary>
    public class IndexFormatWriter : IIndexFormatWriter
    {
        private readonly BinaryWriter writer;

        //
        // The following fields change state during writing of sections and frames.
        //
        private State state;
        /// <summary>
        /// Reset by StartSection. The first frame of every section must be MediaType, and a second
        /// MediaType frame is rejected.
        /// </summary>
        private bool isMediaTypeReceived;
        /// <summary>
        /// Set once the first Video or Audio frame has written its time into the section header as
        /// StartTime.
        /// </summary>
        private bool isSectionStartTimeReceived;
        /// <summary>
        /// Header of the open section, kept in memory because StopTime changes on every frame and
        /// is stored only when CloseSection rewrites the header at currentSectionOffset.
        /// </summary>
        private IndexSectionHeader currentSection;
        private long currentSectionOffset;
        /// <summary>
        /// Last closed section and its offset, used by StartSection to link NextSectionOffset.
        /// lastSectionOffset holds NoMoreSectionOffset until the first section exists, which tells
        /// StartSection to write the file header.
        /// </summary>
        private IndexSectionHeader lastSection;
        private long lastSectionOffset;

        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="writer">Output stream. Must be seekable.</param>
        public IndexFormatWriter(BinaryWriter writer)
        {
            log.Debug("Constructing");
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Seeking is required because section headers are rewritten after later data has been
            // appended.
            if (!writer.BaseStream.CanSeek)
            {
                throw new ArgumentException("Output stream must be seekable.", "writer");
            }
            state = State.WaitingForSection;
            this.writer = writer;
            lastSectionOffset = IndexFileFormatHandler.NoMoreSectionOffset;
        }

        public void StartSection()
        {
            log.Debug("Start section");
            if (state != State.WaitingForSection)
            {
                throw new InvalidOperationException("Cannot start new section when state is " + state);
            }

            long offsetBeforeStart;
            try
            {
                offsetBeforeStart = writer.BaseStream.Seek(0, SeekOrigin.End);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not start index section.", e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MediaException("Could not start index section.", e);
            }

            if (lastSectionOffset == IndexFileFormatHandler.NoMoreSectionOffset)
            {
                // This is the first section in the top-level index. Must add file header.
                try
                {
                    // A new writer treats its first section as the start of a file even if the
                    // stream already holds data, so the version and file header go at the current
                    // end.
                    writer.Write(IndexFileFormatHandler.CurrentVersion);
                }
                catch (IOException e)
                {
                    throw new MediaException("Could not start index section.", e);
                }

                // Moves past the version value just written. The first section then starts right
                // after the file header, at end + version size + IndexFileHeader.Size.
                offsetBeforeStart += System.Runtime.InteropServices.Marshal.SizeOf(IndexFileFormatHandler.CurrentVersion.GetType());
                var fileHeader = new IndexFileHeader{ FirstSectionOffset = offsetBeforeStart + IndexFileHeader.Size };
                fileHeader.Write(writer);
                offsetBeforeStart += IndexFileHeader.Size;
            }
            else
            {
                // Update the previous section.
                lastSection.NextSectionOffset = offsetBeforeStart;

                try
                {
                    // Rewrites the closed previous header in place so it points at the new
                    // section, then seeks back to the end, which becomes the new section's offset.
                    writer.BaseStream.Seek(lastSectionOffset, SeekOrigin.Begin);
                    lastSection.Write(writer);
                    offsetBeforeStart = writer.BaseStream.Seek(lastSection.NextSectionOffset, SeekOrigin.Begin);
                }
                catch (IOException e)
                {
                    throw new MediaException("Could not start index section.", e);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new MediaException("Could not start index section.", e);
                }
            }

            // Write new section header.
            currentSectionOffset = offsetBeforeStart;
            currentSection = new IndexSectionHeader();
            currentSection.IsDirty = true; // Is set to false when the section is closed.
            // Frame headers follow the section header directly. With the section at offset 1000
            // and a header size S, the first frame is at 1000 + S.
            currentSection.FrameHeadersOffset = currentSectionOffset + IndexSectionHeader.Size;
            // Marks this as the last section until a later StartSection links past it.
            currentSection.NextSectionOffset = IndexFileFormatHandler.NoMoreSectionOffset;
            currentSection.Write(writer);

            state = State.WritingToSection;
            isSectionStartTimeReceived = false;
            isMediaTypeReceived = false;
        }

        /// <summary>
        /// Checks the order, records StartTime from the first Video or Audio frame, then appends
        /// the frame at the current position.
        /// </summary>
        public void AddFrame(IndexFrameHeader frame)
        {
            AddFrameChecks(frame);

            if (frame.MajorFormat == MajorFormat.MediaType)
            {
                isMediaTypeReceived = true;
            }

            // Update section start time
            if (!isSectionStartTimeReceived)
            {
                if (frame.MajorFormat == MajorFormat.Video || frame.MajorFormat == MajorFormat.Audio)
                {
                    currentSection.StartTime = frame.Time;

                    // Update section header.
                    try
                    {
                        // Saves the append position, rewrites the header and returns to it, so the
                        // frame below follows the previous frame instead of overwriting the
                        // header.
                        long offsetBeforeUpdate = writer.BaseStream.Position;
                        writer.BaseStream.Seek(currentSectionOffset, SeekOrigin.Begin);
                        currentSection.Write(writer);
                        writer.BaseStream.Seek(offsetBeforeUpdate, SeekOrigin.Begin);
                    }
                    catch (IOException e)
                    {
                        throw new MediaException("Could not add frame header to index format.", e);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        throw new MediaException("Could not add frame header to index format.", e);
                    }
                    isSectionStartTimeReceived = true;
                }
            }

            frame.Write(writer);
            // Changed only in memory; CloseSection stores the last frame's time.
            currentSection.StopTime = frame.Time;
        }

        public void CloseSection()
        {
            log.Debug("Close section");

            if (state != State.WritingToSection)
            {
                throw new InvalidOperationException("Cannot close section when state is " + state);
            }

            // Clearing IsDirty and rewriting the header marks the section as complete, with its
            // final StartTime and StopTime.
            currentSection.IsDirty = false;
            try
            {
                writer.BaseStream.Seek(currentSectionOffset, SeekOrigin.Begin);
                currentSection.Write(writer);
                writer.BaseStream.Seek(0, SeekOrigin.End);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not close index section.", e);
            }
            catch (ObjectDisposedException e)
            {
                throw new MediaException("Could not close index section.", e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MediaException("Could not close index section.", e);
            }

            // Kept so the next StartSection can patch its NextSectionOffset.
            lastSectionOffset = currentSectionOffset;
            lastSection = currentSection;
            state = State.WaitingForSection;
        }

        /// <summary>
        /// Flushes the output stream.
        /// </summary>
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

        /// <summary>
        /// Runs before any state change in AddFrame, so a rejected frame leaves the section as it
        /// was. For example, a Video frame sent first throws because isMediaTypeReceived is still
        /// false.
        /// </summary>
        private void AddFrameChecks(IndexFrameHeader frame)
        {
            if (state != State.WritingToSection)
            {
                throw new InvalidOperationException("Cannot write frame when state is " + state);
            }

            if (!isMediaTypeReceived && frame.MajorFormat != MajorFormat.MediaType)
            {
                throw new MediaException("MajorFormat of first frame in section must be MediaType. Found " + frame.MajorFormat);
            }

            if (frame.MajorFormat == MajorFormat.MediaType && isMediaTypeReceived)
            {
                throw new MediaException("MediaType can only be added once.");
            }
        }

        /// <summary>
        /// Sections cannot nest: StartSection needs WaitingForSection, while AddFrame and
        /// CloseSection need WritingToSection.
        /// </summary>
        private enum State
        {
            WaitingForSection,
            WritingToSection
        }
    }
}
