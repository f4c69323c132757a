namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Specifies where the stream should start
    /// playback when moving playback position to
    /// a certain time.
    /// </summary>
    public enum StartPosition
    { 
        /// <summary>
        /// Start playback at the time specified or
        /// the closest previous time.
        /// </summary>
        BeforeOrAtStartTime,
        
        /// <summary>
        /// Start playback AFTER the time specified.
        /// May or may not be immediate depending on location
        /// in data.
        /// </summary>
        AfterStartTime
    }
}
