using System;

using Axis.MediaStreaming;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Provides a filter that reports progress.
    /// </summary>
    public class ProgressReportingFilter : IWriteFilter<MediaFrame>
    {
        private readonly IWriteFilter<MediaFrame> wrappedFilter;

        private readonly Action<DateTime> progressAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressReportingFilter"/> class.
        /// Creates a progress reporting filter.
        /// </summary>
        /// <param name="wrappedFilter">
        /// The filter to wrap.
        /// </param>
        /// <param name="progressAction">
        /// The progress action that takes a <see cref="DateTime"/> as parameter and reports progress.
        /// </param>
        public ProgressReportingFilter(IWriteFilter<MediaFrame> wrappedFilter, Action<DateTime> progressAction)
        {
            this.wrappedFilter = wrappedFilter;
            this.progressAction = progressAction;
        }

        /// <summary>
        /// Starts the filter.
        /// </summary>
        public void Start()
        {
            this.wrappedFilter.Start();
        }

        /// <summary>
        /// Stops the filter.
        /// </summary>
        public void Stop()
        {
            this.wrappedFilter.Stop();
        }

        /// <summary>
        /// Writes a media frame.
        /// </summary>
        /// <param name="mediaItem">
        /// The media frame to write.
        /// </param>
        public void Write(MediaFrame mediaItem)
        {
            // Only video frames report progress, with their start time; audio and other frames
            // pass through silently.
            if (mediaItem.MajorFormat == MajorFormat.Video)
            {
                // Progress is reported before the frame is written, so a write that fails has
                // already been counted.
                this.progressAction(mediaItem.StartTime);
            }

            this.wrappedFilter.Write(mediaItem);
        }
    }
}
