using System;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Writes one recording file: every frame goes to the media file and gets a header in the
    /// index file pointing at it. Each media-type frame opens a new index section.
    /// </summary>
    public class FileFormatWriter
    {
        private readonly IMediaFormatWriter mediaFormatWriter;
        private readonly IIndexFormatWriter indexFormatWriter;
        private readonly ILog log = Log.Create();
        private bool isSectionOpen;
        private DateTime? lastContentTime;

        public FileFormatWriter(FileWriterId fileWriterId, IMediaFormatWriter mediaFormatWriter, IIndexFormatWriter indexFormatWriter)
        {
            FileWriterId = fileWriterId;
            this.mediaFormatWriter = mediaFormatWriter ?? throw new ArgumentNullException(nameof(mediaFormatWriter));
            this.indexFormatWriter = indexFormatWriter ?? throw new ArgumentNullException(nameof(indexFormatWriter));
        }

        /// <summary>Raised with the time of the first video or audio frame of the file.</summary>
        public event EventHandler<FileWritingEventArgs> FileWritingStarted;

        /// <summary>Raised on Stop with the time of the last video or audio frame of the file.</summary>
        public event EventHandler<FileWritingEventArgs> FileWritingStopped;

        public event EventHandler<FrameWritingBeginEventArgs> FrameWritingBegin;

        public event EventHandler<EventArgs> FrameWritingEnd;

        public FileWriterId FileWriterId { get; }

        /// <summary>Time of the first video or audio frame; null until one is written.</summary>
        public DateTime? StartTime { get; private set; }

        public VideoInformation VideoInfo { get; }

        public long VideoFrameCounter { get; private set; }

        public void Start()
        {
            log.Debug("Start {0}", FileWriterId);
        }

        public void Write(MediaFrame mediaFrame)
        {
            var majorFormat = mediaFrame.MajorFormat;
            if (majorFormat != MajorFormat.MediaType && majorFormat != MajorFormat.Video && majorFormat != MajorFormat.Audio)
            {
                // The media file holds media types, video and audio only.
                log.Debug("Not writing {0} frame to file", majorFormat);
                return;
            }

            if (majorFormat == MajorFormat.MediaType)
            {
                if (isSectionOpen)
                {
                    indexFormatWriter.CloseSection();
                }

                indexFormatWriter.StartSection();
                isSectionOpen = true;
            }
            else if (!isSectionOpen)
            {
                throw new MediaException("MajorFormat of first frame in file must be MediaType. Found {0}", majorFormat);
            }

            FrameWritingBegin?.Invoke(this, new FrameWritingBeginEventArgs(mediaFrame));

            var position = mediaFormatWriter.AddMediaFrame(mediaFrame);
            indexFormatWriter.AddFrame(new IndexFrameHeader
            {
                Time = mediaFrame.StartTime,
                MajorFormat = majorFormat,
                IsSyncPoint = mediaFrame.IsSyncPoint,
                MediaSize = mediaFrame.Data.Length,
                Index = position
            });

            if (majorFormat != MajorFormat.MediaType)
            {
                lastContentTime = mediaFrame.StartTime;
                if (majorFormat == MajorFormat.Video)
                {
                    VideoFrameCounter++;
                }

                if (StartTime == null)
                {
                    StartTime = mediaFrame.StartTime;
                    FileWritingStarted?.Invoke(this, new FileWritingEventArgs(mediaFrame.StartTime));
                }
            }

            FrameWritingEnd?.Invoke(this, EventArgs.Empty);
        }

        public void Flush()
        {
            mediaFormatWriter.Flush();
            indexFormatWriter.Flush();
        }

        public void Stop()
        {
            log.Debug("Stop {0}", FileWriterId);
            if (isSectionOpen)
            {
                indexFormatWriter.CloseSection();
                isSectionOpen = false;
            }

            Flush();
            if (StartTime != null)
            {
                FileWritingStopped?.Invoke(this, new FileWritingEventArgs(lastContentTime.Value));
            }
        }
    }
}
