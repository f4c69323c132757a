using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Classes that implement this interface is capable of limiting the output of
    /// input media frames to obey a specified data rate.
    /// </summary>
    public interface IMediaFrameDataRateLimiter
    {
        /// <summary>
        /// The output data rate limit.
        /// </summary>
        uint Limit { get; set; }

        /// <summary>
        /// True if the data rate is actually limited at the moment.
        /// </summary>
        bool IsDataRateLimited { get; }

        /// <summary>
        /// Add an input frame to this limiter and include it in statistical updates.
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        /// <param name="size">Size of the input frame</param>
        void Include(DateTime timestamp, bool isSyncPoint, int size);

        /// <summary>
        /// Add an input frame to this limiter, but exclude it from statistical updates.
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        /// <param name="size">Size of the input frame</param>
        void Exclude(DateTime timestamp, bool isSyncPoint, int size);

        /// <summary>
        /// Determines if the input frame is within the data rate limit
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        /// <param name="size">Size of the input frame</param>
        /// <returns>True if the input frame is within the data rate limit.</returns>
        bool ShouldInclude(DateTime timestamp, bool isSyncPoint, int size);

        /// <summary>
        /// Reset all statistics
        /// </summary>
        void Reset();
    }
}
