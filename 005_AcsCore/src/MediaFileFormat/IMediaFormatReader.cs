namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Interface to classes are able to read 
    /// media frames from the data format.
    /// </summary>
    public interface IMediaFormatReader
    {
        /// <summary>
        /// Gets or sets the current read position.
        /// </summary>
        long Position{get;set;}

        /// <summary>
        /// Seek the data source from the given position and
        /// read a frame.
        /// </summary>
        /// <param name="offset">The position to start reading from.</param>
        /// <returns>A StoredMediaFrame read from the data source.</returns>
        StoredMediaFrame GetFrame(long offset);

        /// <summary>
        /// Reads the next StoredMediaFrame from the media source. 
        /// </summary>
        /// <returns>A StoredMediaFrame read from the media source.</returns>
        StoredMediaFrame GetFrame();
    }
}
