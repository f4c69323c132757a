using System;
using System.Linq;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Classes that implement this interface is capable of limiting the output of
    /// input media frames to obey a specified frame rate.
    /// </summary>
    public interface IMediaFrameRateLimiter
    {
        /// <summary>
        /// The output frame rate limit in frames per second.
        /// Set to Double.MaxValue or nonpositive value if no limit.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the value is in the range ]0, 1[ 
        /// frames per second.</exception>
        double Limit { set; get; }

        /// <summary>
        /// True if the frame rate is actually limited at the moment
        /// when the sum of the input frame rate exceeds the specified 
        /// output limit.
        /// </summary>
        bool IsFrameRateLimited{ get;}

        /// <summary>
        /// Add an input frame to this limiter and include it in statistical updates.
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        void Include(DateTime timestamp, Boolean isSyncPoint);

        /// <summary>
        /// Add an input frame to this limiter, but exclude it from statistical updates.
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        void Exclude(DateTime timestamp, Boolean isSyncPoint);

        /// <summary>
        /// Determines if the input frame is within the frame rate limit
        /// </summary>
        /// <param name="timestamp">Timestamp of the input frame</param>
        /// <param name="isSyncPoint">True if input frame is a sync point</param>
        /// <returns>True if the input frame is within the frame rate limit.</returns>
        Boolean ShouldInclude(DateTime timestamp, Boolean isSyncPoint);

        /// <summary>
        /// Reset all statistics
        /// </summary>
        void Reset();
    }
}
