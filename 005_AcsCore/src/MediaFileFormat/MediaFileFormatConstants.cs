namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Constants defined for use in TS media file format.
    /// </summary>
    public static class MediaFileFormatConstants
    {
        /// <summary>
        /// Default file name suffix (file extension) of media files create when storing media (on disk).
        /// </summary>
        public static readonly string DefaultFileNameSuffix = ".acsm";
    }
}
