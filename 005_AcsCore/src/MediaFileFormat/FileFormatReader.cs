/*
 * Reads media frames from a stored file for a media stream. IndexNavigator supplies frame
 * positions, mediaFormatReader fetches the raw frames, and mediaFileFormatHandler turns them into
 * MediaFrames. Format frames refresh the cached video and audio encodings used to convert later
 * frames. When audio is not requested, a video-only media type frame replaces the format frame.
 * Start must run before Read yields frames: in Idle, reads return null, and reaching either end of
 * the index yields an end-of-stream frame and switches back to Idle. Every public member takes
 * syncRoot.
 */
using CA.Core.Extensions.System;
using System;
using System.Linq;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
	public class FileFormatReader : IMediaFrameReadFilter
	{
		private readonly object syncRoot = new object();
		private readonly IMediaFormatReader mediaFormatReader;
		private readonly IndexNavigator indexNavigator;
		private readonly IAxisMediaTypeService axisMediaTypeService;
		private readonly IMediaFileFormatHandler mediaFileFormatHandler;
		private readonly ILog log = Log.Create();
		/// <summary>
		/// Reading is entered only by Start; running past either end of the index or a failed
		/// SetStartTime returns to Idle.
		/// </summary>
		private State state;
        private VideoEncoding videoEncoding;
        private AudioEncoding audioEncoding;

        public FileFormatReader(
            IMediaFormatReader mediaFormatReader,
            IIndexFormatReader indexFormatReader,
            IAxisMediaTypeService axisMediaTypeService,
            IMediaFileFormatHandler mediaFileFormatHandler,
            MediaFrameDataRateLimiter videoDataRateLimiter = null,
            MediaFrameRateLimiter videoFrameRateLimiter = null)
		{
			log.Debug("Constructing");

			if (mediaFormatReader == null)
                throw new ArgumentNullException("mediaFormatReader");
            if (indexFormatReader == null)
                throw new ArgumentNullException("indexFormatReader");

            this.mediaFormatReader = mediaFormatReader;
            this.axisMediaTypeService = axisMediaTypeService;
            this.mediaFileFormatHandler = mediaFileFormatHandler;

            indexNavigator = new IndexNavigator(indexFormatReader, videoDataRateLimiter, videoFrameRateLimiter);
			state = State.Idle;
		}

		private enum State
		{
			Idle,
			Reading
		}

		public bool IsAudioRequested
		{
			get
			{
				lock (syncRoot)
				{
					return indexNavigator.IsAudioRequested;
				}
			}
			set
			{
				lock (syncRoot)
				{
					indexNavigator.IsAudioRequested = value;
				}
			}
		}

		public void SetStartTime(DateTime time, StartPosition startPosition = StartPosition.BeforeOrAtStartTime)
		{
            log.Debug("Set start time {0}", time.ToDetailedString());

			lock (syncRoot)
			{
                // A successful load leaves the state as it was, so reading resumes from the new
                // section only if Start has already run.
                if (!indexNavigator.LoadSection(time, startPosition))
					state = State.Idle;
			}
		}

		#region IMediaFrameReadFilter interface

		public void Start()
		{
			log.Debug("Start");

			lock (syncRoot)
			{
                indexNavigator.LoadFirstSection();

				// Reset to None so frames before the first format frame are converted without a
				// known encoding.
				videoEncoding = VideoEncoding.None;
				audioEncoding = AudioEncoding.None;

				state = State.Reading;
			}
		}

		public MediaFrame Read()
		{
            MediaFrame result;

			lock (syncRoot)
			{
				switch (state)
				{
					case State.Idle:
						result = null;
						break;
					case State.Reading:
						// ReadMediaFrame may recurse to skip information frames; it must run under
						// the lock because it updates state and the encodings.
						result = ReadMediaFrame();
						break;
					default:
                        throw Asserter.FailException("Invalid state: {0}", state);
				}
			}

			log.Trace("Read frame result: {0}", result);

			return result;
		}

		#endregion

		public MediaFrame ReadPreviousFrame()
		{
		    MediaFrame result;

			lock (syncRoot)
			{
				switch (state)
				{
					case State.Idle:
						result = null;
						break;
					case State.Reading:
                        // Unlike Read, information frames found while stepping backwards are
                        // returned as they are.
                        var frame = indexNavigator.GetPreviousFrame();
					    if (!frame.HasValue)
					    {
					        state = State.Idle;
					        result = MediaFrame.CreateEndOfStreamFrame();
					    }
                        else 
                            result = ReadMediaFrame(frame.Value);
						break;
					default:
                        throw Asserter.FailException("Invalid state: {0}", state);
				}
			}

			log.Trace("Read previous frame result: {0}", result);

			return result;
		}

		private MediaFrame ReadMediaFrame()
		{
			var framePosition = indexNavigator.GetNextFrame();
			if (!framePosition.HasValue)
			{
				state = State.Idle;
				return MediaFrame.CreateEndOfStreamFrame();
			}

			var mediaFrame = ReadMediaFrame(framePosition.Value);
			// Information frames are never handed to the caller; reading continues with the next
			// position until a different frame or the end is reached.
			if (mediaFrame.MajorFormat == MajorFormat.Information)
				return ReadMediaFrame();

			return mediaFrame;
		}

		private MediaFrame ReadMediaFrame(long framePosition)
		{
			var frame = mediaFormatReader.GetFrame(framePosition);

		    log.Trace("Read {0} bytes of media data", frame.Data.Length);

            var mediaFrame = mediaFileFormatHandler.ToMediaFrame(frame, videoEncoding, audioEncoding);
		    if (mediaFrame.MajorFormat == MajorFormat.Format)
		    {
                var mediaInformation = axisMediaTypeService.GetMediaInformation(mediaFrame);

                var audioInformation = mediaInformation.Audio;
                // A format frame without audio or video information sets that encoding to Unknown
                // rather than keeping the previous one.
                audioEncoding = audioInformation?.AudioEncoding ?? AudioEncoding.Unknown;
                videoEncoding = mediaInformation.Video?.VideoEncoding ?? VideoEncoding.Unknown;

				mediaFrame = GetMediaTypeFrame(mediaFrame);
		    }
		    return mediaFrame;
		}

        private MediaFrame GetMediaTypeFrame(MediaFrame mediaFrame)
        {
            // IsAudioRequested takes syncRoot again; this works because the C# lock is reentrant
            // on the same thread.
            if (IsAudioRequested)
                return mediaFrame;
            // First throws InvalidOperationException if the format offers no video media type.
            var availableMediaTypeWithoutAudio = axisMediaTypeService.GetMediaTypes(mediaFrame).First(type => type.MajorFormat == MajorFormat.Video);
            return axisMediaTypeService.CreateMediaTypeFrame(availableMediaTypeWithoutAudio);
        }
	}
}
