namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines the members of an index file
    /// </summary>
    public interface IIndexFormatReader
    {
        /// <summary>
        /// Seek the frame header at the given offset from the index file.
        /// </summary>
        /// <param name="offset">The byte offset to the frame header to read.</param>
        /// <returns>An <see cref="IndexFrameHeader" /> value containing the index frame header read.</returns>
        IndexFrameHeader GetFrameHeader(long offset);

        /// <summary>
        /// Gets the index format version
        /// </summary>
        uint FormatVersion { get; }

        /// <summary>
        /// Seek the section header at the given offset from the index file.
        /// </summary>
        /// <param name="offset">The byte offset to the section header to read.</param>
        /// <returns>An <see cref="IndexSectionHeader" /> value containing the index section header read.</returns>
        IndexSectionHeader GetSectionHeader(long offset);

        /// <summary>
        /// Gets the offset of the first section header in the index stream.
        /// </summary>
        long FirstSectionHeaderOffset { get; }
    }

    /// <summary>
    /// Defines members of a class that writes to
    /// an index stream.
    /// </summary>
    public interface IIndexFormatWriter
    {
        /// <summary>
        /// Adds an index frame to the stream.
        /// </summary>
        /// <param name="frame">The frame to add.</param>
        void AddFrame(IndexFrameHeader frame);

        /// <summary>
        /// Closes the current section.
        /// </summary>
        void CloseSection();

        /// <summary>
        /// Adds a section to the stream.
        /// </summary>
        void StartSection();

        /// <summary>
        /// Called to force a flush of the internal buffers
        /// so all buffered data is written to the underlying
        /// stream.
        /// </summary>
        void Flush();
    }
}
