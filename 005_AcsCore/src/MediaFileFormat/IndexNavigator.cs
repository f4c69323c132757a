/*
 * Walks an index format through IndexSearcher and the index reader and returns the Index value of
 * each chosen frame, which is a position in the media stream rather than in the index.
 * LoadFirstSection or LoadSection picks a section and a start time and sets NextFrameState to
 * MediaType; until one of them runs, the state is Idle and GetNextFrame returns null. GetNextFrame
 * then returns the section's first frame, any Media and Consumer frames after it, a sync point
 * found from the start time, and later Video or Audio frames. Those later frames are filtered by
 * the requested kinds and the optional video rate limiters. GetPreviousFrame steps backward from
 * the same cursor, latestFrameHeader.
 */
using System;
using Axis.Core.Contracts;
using Axis.MediaStreaming;
using Axis.Core.Logging;
using CA.Core.Extensions.System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Used for searching an index format for media to play.
    /// </summary>
    /// <remarks>
    /// This class supports selection of video-only, audio-only and
    /// video+audio sequences. Please note that the 
    /// storing of muxed A/V frames from the camera is not supported.
    /// </remarks>
    public class IndexNavigator
    {
        private readonly IIndexFormatReader indexFormatReader;
        private readonly IndexSearcher indexSearcher;
        /// <summary>
        /// Optional. They are used only through the IsVideo…LimitActive properties, and every video
        /// frame considered for playback is reported to them.
        /// </summary>
        private readonly MediaFrameDataRateLimiter videoDataRateLimiter;
        private readonly MediaFrameRateLimiter videoFrameRateLimiter;

        /// <summary>
        /// Set by LoadFirstSection or LoadSection and used to place the starting sync point. It is
        /// MaxValue until one of them runs.
        /// </summary>
        private DateTime startTime;
        private bool isVideoRequested;
        private bool isAudioRequested;

        /// <summary>
        /// Cursor state: the section being read, the step of the state machine, and the last frame
        /// returned, from which both directions continue. SetCurrentSectionHeader resets all three
        /// together.
        /// </summary>
        private IndexSectionHeader currentSectionHeader;
        private NextFrameState nextFrameState;
        private IndexFrameHeader latestFrameHeader;
        /// <summary>
        /// True unless LoadSection gets AfterStartTime. It selects GetSyncPointFrame, which throws
        /// when nothing matches, over GetNextSyncPointFrame, which can yield null.
        /// </summary>
        private bool isStartTimeIncluded;

        private readonly ILog log = Log.Create();

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="indexFormatReader">Index format.</param>
        /// <param name="videoDataRateLimiter">Video data rate limiter.</param>
        /// <param name="videoFrameRateLimiter">Video frame rate limiter.</param>
        /// <remarks>
        /// <para>
        /// The video data rate and frame rate limiters are only enforced if the
        /// respective arguments are not null and if the format version of the
        /// index format is version 1 or higher.
        /// </para>
        /// <para>
        /// That the min data rate and min frame rate algorithms are enforced
        /// for index format v1 only is a design decision.
        /// </para>
        /// </remarks>
        public IndexNavigator(
            IIndexFormatReader indexFormatReader,
            MediaFrameDataRateLimiter videoDataRateLimiter = null,
            MediaFrameRateLimiter videoFrameRateLimiter = null)
        {
            Parameter.RequiresNotNull(indexFormatReader, "indexFormatReader");
            log.Debug("Constructing");
            this.indexFormatReader = indexFormatReader;
            this.videoDataRateLimiter = videoDataRateLimiter;
            this.videoFrameRateLimiter = videoFrameRateLimiter;

            indexSearcher = new IndexSearcher(indexFormatReader);

            // Both kinds start out requested, and the setters below keep at least one of them
            // requested.
            isVideoRequested = true;
            isAudioRequested = true;

            startTime = DateTime.MaxValue;
            nextFrameState = NextFrameState.Idle;
        }

        /// <summary>
        /// Gets or sets a value indicating whether video is requested.
        /// </summary>
        public bool IsVideoRequested
        {
            get
            {
                return isVideoRequested;
            }

            set
            {
                // To go from video-only to audio-only, set IsAudioRequested to true before setting
                // IsVideoRequested to false, or this throws.
                if (!value && !isAudioRequested)
                {
                    throw new InvalidOperationException("Video or audio must be requested.");
                }

                isVideoRequested = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether audio is requested.
        /// </summary>
        public bool IsAudioRequested
        {
            get
            {
                return isAudioRequested;
            }

            set
            {
                if (!value && !isVideoRequested)
                {
                    throw new InvalidOperationException("Video or audio must be requested.");
                }

                isAudioRequested = value;
            }
        }

        /// <summary>
        /// Needs format version 1 or higher. Version 0 frame headers are read with MediaSize set to
        /// NoMediaSize.
        /// </summary>
        private bool IsVideoDataRateLimitActive => 
            videoDataRateLimiter != null &&
            indexFormatReader.FormatVersion >= 1;

        private bool IsVideoFrameRateLimitActive =>
            videoFrameRateLimiter != null &&
            indexFormatReader.FormatVersion >= 1;

        /// <summary>
        /// Finds the beginning of the earliest section.
        /// </summary>
        /// <returns>Returns false if index does not contain any media.</returns>
        public bool LoadFirstSection()
        {
            // Uses the first section's own StartTime as the start time and includes it, so
            // ReadFirstMediaFrame takes the including search.
            isStartTimeIncluded = true;
            this.SetCurrentSectionHeader(indexSearcher.GetFirstSectionHeader());
            bool result;
            if (currentSectionHeader == null)
            {
                // No media in stream.
                log.Debug("No section header found");
                startTime = DateTime.MinValue;
                result = false;
            }
            else
            {
                startTime = currentSectionHeader.StartTime;
                result = true;
            }
            log.Debug("Start time {0}", startTime.ToDetailedString());
            return result;
        }

        /// <summary>
        /// Used for locating media at a given time.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="startPosition"></param>
        /// <returns>True if a valid section was found, otherwise false.</returns>
        public bool LoadSection(DateTime time, StartPosition startPosition)
        {
            // Only these two start positions are accepted; AfterStartTime turns
            // isStartTimeIncluded off.
            Parameter.Requires(
                startPosition == StartPosition.BeforeOrAtStartTime || 
                startPosition == StartPosition.AfterStartTime);

            log.Debug("Load section using start time {0}, start position: {1}",
                      time.ToDetailedString(), 
                      StartPositionConverter.ToText(startPosition));

            startTime = time;
            isStartTimeIncluded = startPosition == StartPosition.BeforeOrAtStartTime;

            // If no section is found for this time, the navigator goes Idle and false is returned.
            var sectionHeader = indexSearcher.GetSectionHeader(time);
            SetCurrentSectionHeader(sectionHeader);

            log.Debug("Start time {0}", startTime.ToDetailedString());
            return sectionHeader != null;
        }

        /// <summary>
        /// Gets the index position of the next media frame.
        /// </summary>
        /// <returns>Index position on next frame. Null if no more media.</returns>
        public long? GetNextFrame()
        {
            // Each call moves one step. MediaType reads the frame at FrameHeadersOffset, and
            // StreamInfo and Configuration read the next header through NextFrameOffset.
            // FirstMedia and the Video/Audio cases search for the starting sync point, and
            // SubsequentMedia steps forward with filtering. A typical run is: the MediaType frame,
            // then a Media frame (state becomes Configuration), then a Consumer frame (state
            // becomes FirstMedia), then the sync point.
            switch (nextFrameState)
            {
                case NextFrameState.Idle:
                    // No more media.
                    return null;

                case NextFrameState.MediaType:
                    // Reads the section's first frame header, which IndexFormatWriter requires to
                    // be MediaType.
                    latestFrameHeader = indexFormatReader.GetFrameHeader(currentSectionHeader.FrameHeadersOffset);
                    nextFrameState = NextFrameState.StreamInfo;
                    return latestFrameHeader.Index;

                case NextFrameState.StreamInfo:
                    return GetNextFrameWhenStateIsStreamInfo();

                case NextFrameState.Configuration:
                    return GetNextFrameWhenStateIsConfiguration();

                case NextFrameState.FirstMedia:
                    long? result = ReadFirstMediaFrame();
                    // The state moves on even when no sync point is found and null is returned.
                    nextFrameState = NextFrameState.SubsequentMedia;
                    return result;

                case NextFrameState.SubsequentMedia:
                    return ReadSubsequentMediaFrame();

                default:
                    throw new MediaException("Invalid next frame state: {0}", nextFrameState);
            }
        }

        /// <summary>
        /// Gets the index position of the immediately preceding media frame.
        /// </summary>
        /// <returns>Index position on next frame. Null if frame before is nonexistent.</returns>
        public long? GetPreviousFrame()
        {
            switch (nextFrameState)
            {
                case NextFrameState.Idle:
                    // No more media.
                    return null;

                // If no media frame has been returned yet, stepping back starts from the last
                // frame of the last section in the index, not from the current section.
                case NextFrameState.MediaType:
                case NextFrameState.Configuration:
                case NextFrameState.StreamInfo:
                case NextFrameState.FirstMedia:
                    SetCurrentSectionHeader(indexSearcher.GetLastSectionHeader());
                    latestFrameHeader = indexSearcher.GetLastFrame(currentSectionHeader);
                    nextFrameState = NextFrameState.SubsequentMedia;
                    return latestFrameHeader.Index;

                case NextFrameState.SubsequentMedia:
                    // Steps back one frame, passing no major format and skipping the rate
                    // limiters.
                    latestFrameHeader = indexSearcher.GetPreviousFrame(currentSectionHeader, latestFrameHeader);
                    if (latestFrameHeader == null)
                    {
                        // At the start of the section, the state falls back to FirstMedia. The
                        // next GetNextFrame searches for the starting sync point again, and
                        // another GetPreviousFrame restarts from the last frame of the last
                        // section.
                        nextFrameState = NextFrameState.FirstMedia;
                        return null;
                    }
                    return latestFrameHeader.Index;

                default:
                    throw new MediaException("Invalid next frame state: {0}", nextFrameState);
            }
        }

        private long? GetNextFrameWhenStateIsStreamInfo()
        {
            // Reads the frame after the MediaType frame. A Video or Audio frame found here is not
            // returned itself; ReadFirstMediaFrame replaces it with the sync point found from
            // startTime.
            latestFrameHeader = indexFormatReader.GetFrameHeader(latestFrameHeader.NextFrameOffset);
            switch (latestFrameHeader.MajorFormat)
            {
                case MajorFormat.Media:
                    nextFrameState = NextFrameState.Configuration;
                    return latestFrameHeader.Index;

                case MajorFormat.Consumer:
                    nextFrameState = NextFrameState.FirstMedia;
                    return latestFrameHeader.Index;

                case MajorFormat.Video:
                case MajorFormat.Audio:
                    // Media frame.
                    long? result = ReadFirstMediaFrame();
                    nextFrameState = NextFrameState.SubsequentMedia;
                    return result;

                default:
                    throw new MediaException("Found unexpected major type: {0}", latestFrameHeader.MajorFormat);
            }
        }

        private long? GetNextFrameWhenStateIsConfiguration()
        {
            // After a Media frame, only a Consumer frame or the media itself may follow; a second
            // Media frame throws.
            latestFrameHeader = indexFormatReader.GetFrameHeader(latestFrameHeader.NextFrameOffset);
            switch (latestFrameHeader.MajorFormat)
            {

                case MajorFormat.Video:
                case MajorFormat.Audio:
                    long? result = ReadFirstMediaFrame();
                    nextFrameState = NextFrameState.SubsequentMedia;
                    return result;

                case MajorFormat.Consumer:
                    nextFrameState = NextFrameState.FirstMedia;
                    return latestFrameHeader.Index;

                default:
                    throw new MediaException("Found unexpected major type: {0}", latestFrameHeader.MajorFormat);
            }
        }

        private void SetCurrentSectionHeader(IndexSectionHeader sectionHeader)
        {
            // Resets the cursor. A null section means Idle, so both directions then return null.
            currentSectionHeader = sectionHeader;
            nextFrameState = currentSectionHeader == null ? NextFrameState.Idle : NextFrameState.MediaType;
            latestFrameHeader = null;
        }

        private long? ReadFirstMediaFrame()
        {
            // Video takes priority; audio is the starting kind only when video is not requested.
            MajorFormat firstMajorFormat = isVideoRequested ? MajorFormat.Video : MajorFormat.Audio;
            latestFrameHeader = isStartTimeIncluded ? 
                FindPrecedingSyncPointFrame(firstMajorFormat) : FindNextSyncPointFrame(firstMajorFormat);

            // Only the non-including search can come back empty, because the including one throws
            // instead.
            if (latestFrameHeader == null)
            {
                return null;
            }
           
            log.Trace("Read sync point frame: {0}", latestFrameHeader);

            // Policy behavior implemented from the index format v1 spec.
            if (latestFrameHeader.MajorFormat == MajorFormat.Video)
            {
                // The starting video frame is reported as included without calling ShouldInclude,
                // so the limiters measure from it.
                if (IsVideoDataRateLimitActive)
                {
                    videoDataRateLimiter.Include(
                    latestFrameHeader.Time, latestFrameHeader.IsSyncPoint, (int)latestFrameHeader.MediaSize);
                }

                if (IsVideoFrameRateLimitActive)
                {
                    videoFrameRateLimiter.Include(
                    latestFrameHeader.Time, latestFrameHeader.IsSyncPoint);
                }
            }

            return latestFrameHeader.Index;
        }

        private IndexFrameHeader FindPrecedingSyncPointFrame(MajorFormat firstMajorFormat)
        {
            latestFrameHeader = indexSearcher.GetSyncPointFrame(currentSectionHeader, firstMajorFormat, startTime);
            if (latestFrameHeader == null)
            {
                throw new MediaException("Could not find initial sync point header using major format {0} and start time {1}",
                                         firstMajorFormat, startTime.ToDetailedString());
            }

            return latestFrameHeader;
        }

        private IndexFrameHeader FindNextSyncPointFrame(MajorFormat firstMajorFormat)
        {
            return indexSearcher.GetNextSyncPointFrame(currentSectionHeader, firstMajorFormat, startTime);
        }

        private long? ReadSubsequentMediaFrame()
        {
            // For audio-only playback the searcher picks the next Audio frame directly; otherwise
            // frames are inspected one by one.
            latestFrameHeader = isVideoRequested ? 
                ReadSubsequentVideoOrAudioFrame(latestFrameHeader) :
                indexSearcher.GetNextFrame(currentSectionHeader, latestFrameHeader, MajorFormat.Audio);

            if (latestFrameHeader == null)
            {
                return null;
            }
            
            log.Trace("Read: {0}", latestFrameHeader);
            
            return latestFrameHeader.Index;
        }

        private IndexFrameHeader ReadSubsequentVideoOrAudioFrame(IndexFrameHeader currentIndexFrameHeader)
        {
            // Loops until a usable frame or the end of the section. A video frame must pass
            // ShouldUseVideoFrame, and an audio frame passes only if audio is requested. For
            // example, with audio not requested, the sequence V A A V returns the next V that the
            // limiters accept. Any other major format throws.
            var doLookForNextFrame = true;
            IndexFrameHeader resultIndexFrameHeader = currentIndexFrameHeader;
            while (doLookForNextFrame)
            {
                resultIndexFrameHeader = indexSearcher.GetNextFrame(currentSectionHeader, resultIndexFrameHeader);
                if (resultIndexFrameHeader == null)
                {
                    break;
                }

                switch (resultIndexFrameHeader.MajorFormat)
                {
                    case MajorFormat.Video:
                        doLookForNextFrame = !ShouldUseVideoFrame(resultIndexFrameHeader);
                        break;

                    case MajorFormat.Audio:
                        doLookForNextFrame = !isAudioRequested;
                        break;

                    default:
                        // Internal error.
                        throw Asserter.FailException();
                }
            }
            return resultIndexFrameHeader;
        }

        private bool ShouldUseVideoFrame(IndexFrameHeader indexFrameHeader)
        {
            // Both limiters are asked before either is updated, so each decision sees the same
            // prior state; an inactive limiter never objects.
            Parameter.Requires(indexFrameHeader.MajorFormat == MajorFormat.Video);

            // Enforce video frame rate and bit rate.
            bool keepOutBitRate = IsVideoDataRateLimitActive
                ? !videoDataRateLimiter.ShouldInclude(indexFrameHeader.Time, indexFrameHeader.IsSyncPoint, (int)indexFrameHeader.MediaSize) 
                : false;
            bool keepOutFrameRate = IsVideoFrameRateLimitActive 
                ? !videoFrameRateLimiter.ShouldInclude(indexFrameHeader.Time, indexFrameHeader.IsSyncPoint) 
                : false;
            // The frame is kept only if neither limiter rejects it. For example, if the data rate
            // limiter accepts but the frame rate limiter rejects, the result is false.
            bool shouldIncludeFrame = !keepOutFrameRate && !keepOutBitRate;

            // Every active limiter is told whether the frame was included or excluded, so its
            // history covers each video frame examined.
            if (shouldIncludeFrame)
            {
                if (IsVideoDataRateLimitActive)
                {
                    videoDataRateLimiter.Include(
                        indexFrameHeader.Time, indexFrameHeader.IsSyncPoint, (int)indexFrameHeader.MediaSize);
                }
                if (IsVideoFrameRateLimitActive)
                {
                    videoFrameRateLimiter.Include(
                        indexFrameHeader.Time, indexFrameHeader.IsSyncPoint);
                }
            }
            else
            {
                if (IsVideoDataRateLimitActive)
                {
                    videoDataRateLimiter.Exclude(
                        indexFrameHeader.Time, indexFrameHeader.IsSyncPoint, (int)indexFrameHeader.MediaSize);
                }
                if (IsVideoFrameRateLimitActive)
                {
                    videoFrameRateLimiter.Exclude(indexFrameHeader.Time, indexFrameHeader.IsSyncPoint);
                }
            }

            return shouldIncludeFrame;
        }

        /// <summary>
        /// Steps of the forward walk. Idle means nothing is loaded; otherwise the order is
        /// MediaType, StreamInfo, Configuration (only after a Media frame), FirstMedia (after a
        /// Consumer frame), then SubsequentMedia.
        /// </summary>
        private enum NextFrameState
        {
            Idle,
            MediaType,
            Configuration,
            StreamInfo,
            FirstMedia,
            SubsequentMedia
        }
    }
}
