namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines members of a class that is used to
    /// split media files.
    /// </summary>
    /// <remarks>
    /// Classes that implement this interface 
    /// gets information about split conditions from
    /// the <see cref="IMediaFormatWriter"/>.
    /// </remarks>
    public interface IFileSplittingStrategy
    {
        /// <summary>
        /// Returns True if the file should be split.
        /// </summary>
        bool ShouldSplitFile(IMediaFormatWriter writer);
    }

    /// <summary>
    /// Defines members of a class that is used to
    /// split media files.
    /// </summary>
    /// <remarks>
    /// Classes that implement this interface 
    /// gets information about split conditions from
    /// the <see cref="IMediaFormatWriter"/>.
    /// </remarks>
    public interface IFileSplittingStrategyExtended
    {
        /// <summary>
        /// Returns True if the file should be split.
        /// </summary>
        bool ShouldSplitFile(IMediaFormatWriter writer);

        /// <summary>
        /// Returns <value>true</value> if the file must be split, this can be either due to a maximum duration 
        /// or a maximum size.
        /// </summary>
        bool MustSplitFile(IMediaFormatWriter writer);
    }
}
