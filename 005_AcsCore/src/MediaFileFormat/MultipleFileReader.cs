/*
 * Reads media frames for a time interval as one continuous stream across consecutive recording
 * files found by the recording stream searcher. SetTimeInterval and Start are allowed only while
 * stopped, then each Read returns one frame from the current file's FileFormatReader. When a file
 * ends, the next file is opened from the latest frame time, provided its media type frame matches
 * the current one. Streaming ends with an end-of-stream frame on the stop time, on read errors, or
 * when no file follows. EndStreaming or AbortStreaming closes the readers and resets the interval.
 * Public members hold syncRoot while touching shared state.
 */
using System;
using System.IO;
using CA.Core.Extensions.System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
	public class MultipleFileReader : IMediaFrameReadFilter
	{
		private readonly IRecordingStreamSearcher recordingStreamSearcher;
		private readonly IAxisMediaTypeService axisMediaTypeService;
		private readonly IMediaFileFormatHandler mediaFileFormatHandler;
		/// <summary>
		/// Both limiters are optional, and the same instances are handed to every file's
		/// FileFormatReader, so their state carries over from one file to the next.
		/// </summary>
		private readonly MediaFrameDataRateLimiter videoDataRateLimiter;
		private readonly MediaFrameRateLimiter videoFrameRateLimiter;
		private readonly ILog log = Log.Create();
		private readonly object syncRoot = new object();
		private bool isDisposed;
		private State state;
		private FileFormatReader fileFormatReader;
		private BinaryReader mediaBinaryReader;
		private IMediaFormatReader mediaFormatReader;
		private BinaryReader indexBinaryReader;
		private IIndexFormatReader indexFormatReader;

		private bool isVideoRequested;
		private bool isAudioRequested;
		/// <summary>
		/// The latest MediaType frame read, which the first frame of each following file must equal
		/// for reading to continue.
		/// </summary>
		private MediaFrame currentMediaType;
		private MediaFrame latestFrame;
		/// <summary>
		/// Start time of the latest frame that has one, used as the search point for the next file.
		/// Start seeds it with the interval start.
		/// </summary>
		private DateTime latestFrameTime;
		private DateTime currentStartTime;
		private DateTime currentStopTime;
		private StartPosition requestedStartPosition;

		private enum State
		{
			Stopped,
			Started
		}

		public MultipleFileReader(IRecordingStreamSearcher recordingStreamSearcher, IAxisMediaTypeService axisMediaTypeService,
			IMediaFileFormatHandler mediaFileFormatHandler, MediaFrameDataRateLimiter videoDataRateLimiter = null,
			MediaFrameRateLimiter videoFrameRateLimiter = null)
		{
			Parameter.RequiresNotNull(recordingStreamSearcher);
			log.Debug("Constructing");
			state = State.Stopped;
			this.recordingStreamSearcher = recordingStreamSearcher;
			this.axisMediaTypeService = axisMediaTypeService;
			this.mediaFileFormatHandler = mediaFileFormatHandler;
			this.videoDataRateLimiter = videoDataRateLimiter;
			this.videoFrameRateLimiter = videoFrameRateLimiter;
			isVideoRequested = true;
			isAudioRequested = true;
			currentStartTime = DateTime.MinValue.ToUniversalTime();
			currentStopTime = DateTime.MaxValue.ToUniversalTime();
		}

		public bool IsVideoRequested
		{
			get
			{
				CheckIsDisposed();
				lock (syncRoot)
				{
					return isVideoRequested;
				}
			}

			// Throws whenever audio is not requested, whatever the new value, so video and audio
			// can never both be switched off.
			set
			{
				CheckIsDisposed();
				lock (syncRoot)
				{
					if (!isAudioRequested)
					{
						throw new InvalidOperationException("Video or audio must be requested.");
					}

					isVideoRequested = value;
				}
			}
		}

		public bool IsAudioRequested
		{
			get
			{
				CheckIsDisposed();
				lock (syncRoot)
				{
					return isAudioRequested;
				}
			}

			set
			{
				CheckIsDisposed();
				lock (syncRoot)
				{
					if (!isVideoRequested)
					{
						throw new InvalidOperationException("Video or audio must be requested.");
					}

					isAudioRequested = value;
					// Audio selection also reaches the open file reader, and LoadFileReaders
					// passes it to each newly opened one.
					if (fileFormatReader != null)
					{
						fileFormatReader.IsAudioRequested = isAudioRequested;
					}
				}
			}
		}

		/// <summary>
		/// Before Start, each call returns an end-of-stream frame. The first call after Start opens
		/// the first file. Once the readers have been closed by an end of stream, later calls
		/// return null until streaming is ended and started again.
		/// </summary>
		public MediaFrame Read()
		{
			CheckIsDisposed();
			lock (syncRoot)
			{
				if (state != State.Started)
				{
					return MediaFrame.CreateEndOfStreamFrame(default(EndOfStreamDescription));
				}

				if (latestFrame == null)
				{
					if (!LoadFirstFile())
					{
						// Stored so the following Read finds latestFrame set with no reader and
						// returns null.
						latestFrame = MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Unknown);
						return latestFrame;
					}
				}
				else if (fileFormatReader == null)
				{
					return null;
				}

				var frame = ReadNextFrame();
				latestFrame = frame;
				// Frames without a start time leave latestFrameTime unchanged, so the search for a
				// following file starts from the last real timestamp.
				if (frame != null && frame.StartTime != DateTime.MinValue)
				{
					latestFrameTime = frame.StartTime;
				}

				log.Trace("Read {0}", frame);
				PostCheckFrame(frame);
				return frame;
			}
		}

		public void Start()
		{
			log.Debug("Start");
			CheckIsDisposed();
			lock (syncRoot)
			{
				if (state != State.Stopped)
				{
					throw new InvalidOperationException("Cannot start when state is " + state);
				}

				state = State.Started;
				// Clearing latestFrame makes the next Read open the first file again from
				// currentStartTime.
				latestFrame = null;
				latestFrameTime = currentStartTime;
				currentMediaType = null;
			}
		}

		public void EndStreaming()
		{
			log.Debug("End streaming");
			InternalEndStreaming();
		}

		public void AbortStreaming()
		{
			log.Debug("Abort streaming");
			InternalEndStreaming();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void SetTimeInterval(DateTime startTime, DateTime? stopTime,
			StartPosition startPosition = StartPosition.BeforeOrAtStartTime)
		{
			const string Text =
				"Set time interval {0} ({1}) - {2} ({3}). Position: {4}";
			log.Debug(Text, startTime.ToDetailedString(), startTime.Kind,
				stopTime?.ToDetailedString(), stopTime?.Kind,
				StartPositionConverter.ToText(startPosition));
			lock (syncRoot)
			{
				if (state != State.Stopped)
				{
					throw new InvalidOperationException("Cannot set time interval when state is " + state);
				}

				requestedStartPosition = startPosition;
				currentStartTime = startTime;
				// A null stop time, or DateTime.MaxValue, keeps whatever stop time is already set.
				if (stopTime.HasValue && stopTime.Value < DateTime.MaxValue)
				{
					currentStopTime = stopTime.Value;
				}
			}
		}

		/// <summary>
		/// Only closes the binary readers and leaves the fields set, while CheckIsDisposed blocks
		/// further public calls.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					log.Debug("Disposing");
					mediaBinaryReader?.Close();
					indexBinaryReader?.Close();
				}
			}

			isDisposed = true;
		}

		private static void PostCheckFrame(MediaFrame mediaFrame)
		{
			if (mediaFrame.StartTime != DateTime.MinValue)
			{
				if (mediaFrame.StartTime.Kind != DateTimeKind.Utc)
				{
					throw new MediaException("Invalid start time kind detected. Expected Utc, found: {0}",
						mediaFrame.StartTime.Kind);
				}
			}
		}

		private MediaFrame HandleErrorWhenEndOfStream(Exception e)
		{
			log.Warn("Could not open subsequent recording file: {0}", e);
			return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Unknown);
		}

		private void CheckIsDisposed()
		{
			if (isDisposed)
			{
				log.Error("Object is disposed.");
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		/// <summary>
		/// Returns false when no recording is found at the start time or the search fails with an
		/// I/O or access error, and Read turns that into an Unknown end of stream.
		/// </summary>
		private bool LoadFirstFile()
		{
			RecordingStreamPair recordingStreamPair;
			try
			{
				recordingStreamPair = recordingStreamSearcher.TryGetRecordingStreamPair(currentStartTime);
			}
			catch (IOException e)
			{
				log.Warn("Could not open recording file: {0}", e);
				return false;
			}
			catch (UnauthorizedAccessException e)
			{
				log.Warn("Could not open recording file: {0}", e);
				return false;
			}

			if (recordingStreamPair == null)
			{
				return false;
			}

			LoadFileReaders(recordingStreamPair);
			fileFormatReader.SetStartTime(currentStartTime, requestedStartPosition);
			return true;
		}

		private MediaFrame ReadNextFrame()
		{
			// A frame exactly on the stop time is returned first and then ends the stream on the
			// next call without reading, e.g. stop 10:00:05 with a frame at 10:00:05.
			if (latestFrame != null && latestFrame.StartTime == currentStopTime)
			{
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.EndTimeReached);
			}

			MediaFrame frame;
			try
			{
				frame = fileFormatReader.Read();
			}
			catch (EndOfStreamException e)
			{
				log.Warn("Could not read media frame: {0}", e);
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}
			catch (MediaException e)
			{
				log.Warn("Could not read media frame: {0}", e);
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}

			if (frame == null)
			{
				log.Debug("No frame read.");
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}

			if (frame.MajorFormat == MajorFormat.MediaType)
			{
				// Kept so the next file's media type can be compared against it in
				// ReadWhenEndOfStream.
				currentMediaType = frame;
			}
			else if (frame.MajorFormat == MajorFormat.EndOfStream)
			{
				// The current file's end of stream is not passed on unless no matching following
				// file yields a frame.
				frame = ReadWhenEndOfStream();
				if (frame.MajorFormat == MajorFormat.EndOfStream)
				{
					LoadFileReaders(null);
					return frame;
				}
			}

			// Also applies to the first frame of a following file, e.g. stop 10:00:05 and a frame
			// at 10:00:06 ends with EndTimeReached.
			if (frame.StartTime > currentStopTime)
			{
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.EndTimeReached);
			}

			return frame;
		}

		/// <summary>
		/// The file readers are replaced before the next file is read. An I/O error in the search
		/// returns an Unknown end of stream, and the calling ReadNextFrame then closes the readers.
		/// </summary>
		private MediaFrame ReadWhenEndOfStream()
		{
			try
			{
				RecordingStreamPair recordingStreamPair;
				try
				{
					recordingStreamPair = recordingStreamSearcher.TryGetContinuedRecordingStreamPair(latestFrameTime,
						currentStopTime);
				}
				catch (IOException e)
				{
					return HandleErrorWhenEndOfStream(e);
				}

				LoadFileReaders(recordingStreamPair);
				if (recordingStreamPair == null)
				{
					return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
				}

				var newMediaTypeFrame = fileFormatReader.Read();
				// A differing media type ends the stream instead of mixing formats in one stream.
				if (!currentMediaType.Equals(newMediaTypeFrame))
				{
					log.Debug("Ending stream because media type {0} has different content than {1}",
						newMediaTypeFrame, currentMediaType);
					LoadFileReaders(null);
					return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
				}

				var frame = fileFormatReader.Read();
				// Skips a single discontinuity frame at the start of the next file so the stream
				// reads as continuous.
				if (frame != null && frame.MajorFormat == MajorFormat.Discontinuity)
				{
					frame = fileFormatReader.Read();
				}

				return frame ?? MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}
			catch (EndOfStreamException e)
			{
				log.Warn("Could not read media frame: {0}", e);
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}
			catch (MediaException e)
			{
				log.Warn("Could not read media frame: {0}", e);
				LoadFileReaders(null);
				return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded);
			}
		}

		private void InternalEndStreaming()
		{
			CheckIsDisposed();
			lock (syncRoot)
			{
				CloseFileReaders();
				state = State.Stopped;
				// After this a new SetTimeInterval is needed. A null stop time there keeps the
				// open-ended default stop time.
				currentStartTime = DateTime.MinValue;
				currentStopTime = DateTime.MaxValue.ToUniversalTime();
			}
		}

		/// <summary>
		/// Always closes the current readers first. A null pair leaves no readers open, which is
		/// how end of stream is recorded here.
		/// </summary>
		private void LoadFileReaders(RecordingStreamPair recordingStreamPair)
		{
			CloseFileReaders();
			if (recordingStreamPair != null)
			{
				indexBinaryReader = new BinaryReader(recordingStreamPair.IndexStream);
				indexFormatReader = new IndexFormatReader(indexBinaryReader);
				mediaBinaryReader = new BinaryReader(recordingStreamPair.MediaStream);
				mediaFormatReader = new MediaFormatReader(mediaFileFormatHandler, mediaBinaryReader);
				fileFormatReader = new FileFormatReader(mediaFormatReader, indexFormatReader,
					axisMediaTypeService, mediaFileFormatHandler, videoDataRateLimiter, videoFrameRateLimiter)
				{
					IsAudioRequested = isAudioRequested,
				};
				fileFormatReader.Start();
			}
		}

		/// <summary>
		/// Does nothing when no file is open. Closing the BinaryReader instances also closes the
		/// recording streams they wrap.
		/// </summary>
		private void CloseFileReaders()
		{
			if (fileFormatReader != null)
			{
				fileFormatReader = null;
				mediaFormatReader = null;
				mediaBinaryReader.BaseStream.Flush();
				mediaBinaryReader.Close();
				mediaBinaryReader = null;
				indexFormatReader = null;
				indexBinaryReader.BaseStream.Flush();
				indexBinaryReader.Close();
				indexBinaryReader = null;
			}
		}
	}
}
