using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Text;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Class for evaluating and determining whether or not an incoming video frame
    /// should be included based on the data rate limit set and the configured smoothing.
    /// </summary>
    public class MediaFrameDataRateLimiter : IMediaFrameDataRateLimiter
    {
        private readonly DataRateCalculator effectiveDataRateCalculator;
        private readonly DataRateCalculator syncPointDataRateCalculator;
        private readonly uint minimumSyncPointFrameSize;

        private uint limit;
        private bool isWaitingForSyncPoint;
        private DateTime latestTimestamp;

        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameDataRateLimiter"/> class.
        /// </summary>
        /// <param name="minimumSyncPointFrameSize">
        /// Key frames can sometimes have very low frame sizes compared to other frames if the data production
        /// source supports predictive frame encoding. This indirectly sets the limit for how
        /// many bytes per second a video stream must contain ajoins limiting the actual video data rate.
        /// </param>
        /// <param name="effectiveSmoothingFactor">
        /// The effective video data rate is calculated using exponential smoothing and this factor
        /// controls how fast past data ages. A factor of 0.0 is the same as not using smoothing,
        /// while a factor of 1.0 means that data going back 6 hours 58 minutes and earlier does not
        /// affect the evaluated data rate.
        /// </param>
        /// <param name="syncPointSmoothingFactor">
        /// The sync point video data rate is calculated using exponential smoothing and this factor
        /// controls how fast past data ages. A factor of 0.0 is the same as not using smoothing,
        /// while a factor of 1.0 means that data going back 6 hours 58 minutes and earlier does not
        /// affect the evaluated data rate.
        /// </param>
        public MediaFrameDataRateLimiter(
            uint minimumSyncPointFrameSize = 0,
            double effectiveSmoothingFactor = 0.03,
            double syncPointSmoothingFactor = 0.3)
        {
            Parameter.Requires(effectiveSmoothingFactor >= 0.0);
            Parameter.Requires(effectiveSmoothingFactor <= 1.0);

            Parameter.Requires(syncPointSmoothingFactor >= 0.0);
            Parameter.Requires(syncPointSmoothingFactor <= 1.0);

            this.effectiveDataRateCalculator = new DataRateCalculator(effectiveSmoothingFactor);
            this.syncPointDataRateCalculator = new DataRateCalculator(syncPointSmoothingFactor);

            this.minimumSyncPointFrameSize = minimumSyncPointFrameSize;
            log.Debug("Min sync point frame size: {0}", minimumSyncPointFrameSize);

            this.Reset();
        }

        /// <summary>
        /// Gets or sets the video data rate limit in bytes / s.
        /// </summary>
        public uint Limit
        {
            get
            {
                return this.limit;
            }

            set
            {
                log.Debug("Set video data rate limit: {0}/s", DataSizeToString.GetByteSizeText(value));

                this.limit = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the video data rate limit has been reached.
        /// </summary>
        public bool IsDataRateLimited { get; private set; }

        /// <summary>
        /// Include video frame in future evaluated data rates. Use when the video frame is included
        /// in the video stream. This is meant to be used when sending / recording the video frame.
        /// </summary>
        /// <param name="timestamp">Time stamp of frame.</param>
        /// <param name="isSyncPoint">True if frame is sync point frame - otherwise false.</param>
        /// <param name="size">Byte size of frame.</param>
        public void Include(DateTime timestamp, bool isSyncPoint, int size)
        {
            this.ThrowIfDecreasingTimestamp(timestamp);

            // After an exclusion, only a sync point may be recorded, because frames that depend on
            // the dropped data cannot be decoded.
            if (this.isWaitingForSyncPoint && !isSyncPoint)
            {
                throw new MediaException("Received non sync point when waiting for sync point.");
            }

            this.isWaitingForSyncPoint = false;

            // Small sync points are counted at the minimum size so the limit allows for their real
            // cost. For example, with a minimum of 20000, a 5000-byte key frame counts as 20000.
            if (isSyncPoint && size < this.minimumSyncPointFrameSize)
            {
                size = (int)this.minimumSyncPointFrameSize;
            }

            this.effectiveDataRateCalculator.Append(timestamp, size);

            // Only sync points feed the sync point rate; excluded sync points feed it too, so that
            // rate follows the source whatever is recorded.
            if (isSyncPoint)
            {
                this.syncPointDataRateCalculator.Append(timestamp, size);
            }

            this.LogIncludingFrame(timestamp, isSyncPoint, size);

            this.latestTimestamp = timestamp;
        }

        /// <summary>
        /// Exclude video frame in future evaluated data rates. Use when the video frame is excluded
        /// from the video stream. This is meant to be used when recording video frames and some video frames
        /// need to be removed due to e.g. low bandwidth.
        /// </summary>
        /// <param name="timestamp">Time stamp of frame.</param>
        /// <param name="isSyncPoint">True if frame is sync point frame - otherwise false.</param>
        /// <param name="size">Byte size of frame.</param>
        public void Exclude(DateTime timestamp, bool isSyncPoint, int size)
        {
            this.ThrowIfDecreasingTimestamp(timestamp);

            if (isSyncPoint && size < this.minimumSyncPointFrameSize)
            {
                size = (int)this.minimumSyncPointFrameSize;
            }

            if (isSyncPoint)
            {
                this.syncPointDataRateCalculator.Append(timestamp, size);
            }

            // Excluded frames do not change the effective rate; it is only evaluated for logging.
            double evaluatedDataRate = this.effectiveDataRateCalculator.EvaluateAppend(timestamp, size);

            this.LogExcludingFrame(timestamp, isSyncPoint, size, evaluatedDataRate);

            // Once anything is dropped, all frames up to the next sync point must be dropped too.
            this.isWaitingForSyncPoint = true;

            // Never cleared except by Reset, so it reports whether any frame was ever limited.
            this.IsDataRateLimited = true;

            this.latestTimestamp = timestamp;
        }

        /// <summary>
        /// Evaluate whether or not the video frame should be included based on the video data rate limit set
        /// and the configured smoothing. Does not change internal state of limiter.
        /// </summary>
        /// <param name="timestamp">Time stamp of frame.</param>
        /// <param name="isSyncPoint">True if frame is sync point frame - otherwise false.</param>
        /// <param name="size">Byte size of frame.</param>
        /// <returns>True if frame should be included - otherwise false.</returns>
        public bool ShouldInclude(DateTime timestamp, bool isSyncPoint, int size)
        {
            this.ThrowIfDecreasingTimestamp(timestamp);

            // Clears the waiting flag even though this method is meant to be an evaluation. A
            // later Include of this sync point would succeed either way.
            if (isSyncPoint)
            {
                this.isWaitingForSyncPoint = false;
            }

            if (this.isWaitingForSyncPoint)
            {
                return false;
            }

            if (isSyncPoint && size < this.minimumSyncPointFrameSize)
            {
                size = (int)this.minimumSyncPointFrameSize;
            }

            double evaluatedDataRate = this.effectiveDataRateCalculator.EvaluateAppend(timestamp, size);

            return this.ShouldInclude(isSyncPoint, evaluatedDataRate);
        }

        /// <summary>
        /// Reset internal state and start anew.
        /// </summary>
        public void Reset()
        {
            this.effectiveDataRateCalculator.Reset();
            this.syncPointDataRateCalculator.Reset();

            this.isWaitingForSyncPoint = true;
            // MinValue lets any real first timestamp pass the strictly-increasing check.
            this.latestTimestamp = DateTime.MinValue;
            this.IsDataRateLimited = false;
        }

        private bool ShouldInclude(bool isSyncPoint, double evaluatedDataRate)
        {
            // Always exclude all frames if one frame should be excluded due to data rate limitation.
            bool shouldExcludeSyncPointFrame = isSyncPoint && this.ShouldExcludeSyncPoint(evaluatedDataRate);
            bool shouldExcludeFrame = !isSyncPoint && this.ShouldExcludeNonSyncPoint(evaluatedDataRate);

            return !shouldExcludeSyncPointFrame && !shouldExcludeFrame;
        }

        private void LogIncludingFrame(DateTime timestamp, bool isSyncPoint, int size)
        {
            this.log.Trace(
                "Including {0:HH:mm:ss.fffffff}, sync point {1}, size {2}, effective rate {3:F1}, sync rate: {4:F1}",
                timestamp,
                isSyncPoint,
                size,
                this.effectiveDataRateCalculator.CurrentDataRate,
                this.syncPointDataRateCalculator.CurrentDataRate);
        }

        private void LogExcludingFrame(DateTime timestamp, bool isSyncPoint, int size, double evaluatedDataRate)
        {
            this.log.Trace(
                "Excluding {0:HH:mm:ss.fffffff}, sync point {1}, size {2}, evaluated rate {3:F1}, sync rate: {4:F1}",
                timestamp,
                isSyncPoint,
                size,
                evaluatedDataRate,
                this.syncPointDataRateCalculator.CurrentDataRate);
        }

        private bool ShouldExcludeSyncPoint(double evaluatedDataRate)
        {
            // A sync point is dropped only when both rates are over the limit, which favours
            // keeping key frames.
            return this.syncPointDataRateCalculator.CurrentDataRate > this.Limit &&
                evaluatedDataRate > this.Limit;
        }

        private bool ShouldExcludeNonSyncPoint(double evaluatedDataRate)
        {
            // A non sync point is dropped if either rate is over the limit. This keeps room for
            // upcoming key frames.
            return this.syncPointDataRateCalculator.CurrentDataRate > this.Limit ||
                evaluatedDataRate > this.Limit;
        }

        private void ThrowIfDecreasingTimestamp(DateTime timestamp)
        {
            // Equal timestamps are rejected as well, so timestamps must strictly increase across
            // all public calls.
            if (timestamp <= this.latestTimestamp)
            {
                throw new MediaException(
                    "Timestamp {0:HH:mm:ss.fffffff} should be higher than latest timestamp {1:HH:mm:ss.fffffff}.",
                    timestamp,
                    this.latestTimestamp);
            }
        }
    }
}
