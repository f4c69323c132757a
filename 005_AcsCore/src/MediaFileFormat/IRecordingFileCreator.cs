namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines a class that creates the streams of a recording file.
    /// </summary>
    public interface IRecordingFileCreator
    {
        /// <summary>
        /// Creates a recording stream pair for the provided file writer.
        /// </summary>
        /// <param name="fileWriterId">The id of the file writer.</param>
        RecordingStreamPair CreateRecordingStreamPair(FileWriterId fileWriterId);
    }
}
