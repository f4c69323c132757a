/*
 * Writes a stream of media frames into a media stream and an index stream, both taken from a
 * recording stream provider, and moves on to a new pair of streams whenever the files are broken.
 * Start opens the first pair, Write checks each frame and passes it to a FileFormatWriter, and
 * Stop closes the pair; frames given while stopped are dropped. A file break is a Stop followed by
 * a Start of the inner writers. It happens when the provider raises RenewalRequested or when the
 * splitting strategy forces one. A size-based split waits for the next video sync point, and the
 * saved media type and info frames are written again at that point. One lock on syncRoot guards
 * all of this state, and events from the inner writer are raised again with this object as sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// A single instance runs through repeated Start and Stop cycles until it is disposed; it
    /// cannot be restarted once disposed.
    /// </summary>
    public class MultipleFileWriter : IMultipleFileWriter
    {
        #region Internal classes and enumerations

        /// <summary>
        ///     Used to keep backward compatibility with constructor that uses old interface <see cref="IFileSplittingStrategy" />
        /// </summary>
        private class InternalFileSplittingStrategyExtended : IFileSplittingStrategyExtended
        {
            /// <summary>
            /// Wrapped old-style strategy; only its ShouldSplitFile answer is used.
            /// </summary>
            private readonly IFileSplittingStrategy strategy;

            public InternalFileSplittingStrategyExtended(IFileSplittingStrategy strategy)
            {
                this.strategy = strategy;
            }

            public bool ShouldSplitFile(IMediaFormatWriter writer)
            {
                return strategy.ShouldSplitFile(writer);
            }

            /// <summary>
            /// Old strategies never force a split, so with this adapter a pending break waits for a
            /// video sync point and never throws.
            /// </summary>
            public bool MustSplitFile(IMediaFormatWriter writer)
            {
                return false;
            }
        }

        /// <summary>
        /// Started means a FileFormatWriter and both binary writers are open; Stopped means none of
        /// them should be.
        /// </summary>
        private enum State
        {
            Stopped,
            Started
        }

        #endregion Internal classes and enumerations

        #region Public events

        /// <summary>
        ///     When writing is started for a media file.
        /// </summary>
        public event EventHandler<FileWritingStartedEventArgs> FileWritingStarted;

        /// <summary>
        ///     When writing is stopped for a media file.
        /// </summary>
        public event EventHandler<FileWritingStoppedEventArgs> FileWritingStopped;

        /// <summary>
        ///     When a media file recording (index and media) is completely closed.
        /// </summary>
        public event EventHandler<FileClosedEventArgs> FileClosed;

        /// <summary>
        ///     Defines when writing is about to start for a media frame.
        /// </summary>
        public event EventHandler<FrameWritingBeginEventArgs> FrameWritingBegin;

        /// <summary>
        ///     Defines when writing is completed for a media frame.
        /// </summary>
        public event EventHandler<EventArgs> FrameWritingEnd;

        #endregion Public events

        #region Public methods

        /// <summary>
        /// Does nothing unless started. A MediaException from the inner writer is logged and
        /// swallowed; any other exception reaches the caller.
        /// </summary>
        public void Flush()
        {
            log.Debug("Flush");
            ThrowIfDisposed();
            lock (syncRoot)
            {
                if (state != State.Started)
                {
                    log.Debug("Ignoring flush because state is {0}", state);
                    return;
                }
                try
                {
                    fileFormatWriter.Flush();
                }
                catch (MediaException e)
                {
                    // If flush fails that is not a big problem until next time we try to flush or write to the file.
                    log.Warn("Could not flush data to recording files: {0}", e);
                }
            }
        }

        /// <summary>
        /// While stopped the frame is dropped without checks. Once started, the frame must pass the
        /// media type and timestamp checks, or an exception leaves all state as it was.
        /// </summary>
        public void Write(MediaFrame mediaItem)
        {
            Parameter.RequiresNotNull(mediaItem);
            ThrowIfDisposed();
            lock (syncRoot)
            {
                if (state != State.Started)
                {
                    log.Debug("Ignoring write because state is {0}", state);
                    return;
                }
                log.Trace("Write {0}", mediaItem);
                WriteArgumentChecks(mediaItem);
                // This is computed before mediaTypeFrame is replaced, so the first MediaType frame
                // after Start does not break files. For example, with the sequence Start, MT1,
                // video, MT2, only MT2 breaks.
                bool breakFilesDueToMediaTypeChange = mediaTypeFrame != null && mediaItem.MajorFormat == MajorFormat.MediaType;
                if (mediaItem.MajorFormat == MajorFormat.MediaType)
                {
                    mediaTypeFrame = mediaItem;
                }
                if (breakFilesDueToMediaTypeChange)
                {
                    log.Info("Breaking files due to change in media type.");
                    // Only asks the provider for a renewal; the files are broken when the provider
                    // raises RenewalRequested. Because C# locks are re-entrant, a handler raised
                    // on this thread can still take syncRoot.
                    recordingStreamProvider.RequestRenewal();
                    // The new media type frame is written without timestamp checks or split
                    // handling.
                    fileFormatWriter.Write(mediaItem);

                    // Clearing these makes the next video frame meet the first-frame rules again,
                    // so it must be a sync point, and it lets timestamps start over.
                    lastVideoTime = null;
                    lastAudioTime = null;
                }
                else
                {
                    // Checked before anything is written, so a rejected frame changes neither the
                    // file nor the saved frames.
                    ThrowIfInvalidTimestamp(mediaItem);
                    if (mediaItem.MajorFormat == MajorFormat.Info)
                    {
                        streamInfoFrame = mediaItem;
                    }
                    // The break comes before the write, so a sync point that ends a pending split
                    // becomes the first video frame of the new file.
                    BreakFilesIfNecessary(mediaItem);
                    fileFormatWriter.Write(mediaItem);
                    // Checked after the write so the size the strategy sees includes this frame.
                    UpdateFileBreakPendingFlag();

                    // Last times are updated only after a write that did not throw.
                    if (mediaItem.MajorFormat == MajorFormat.Video)
                    {
                        lastVideoTime = mediaItem.StartTime;
                    }
                    else if (mediaItem.MajorFormat == MajorFormat.Audio)
                    {
                        lastAudioTime = mediaItem.StartTime;
                    }
                }
            }
        }

        /// <summary>
        /// The handler is subscribed before the state check. If StartFileWriters throws, state
        /// stays Stopped.
        /// </summary>
        public void Start()
        {
            ThrowIfDisposed();
            log.Debug("Start");
            recordingStreamProvider.RenewalRequested += OnRecordingStreamProviderOnRenewalRequested;
            lock (syncRoot)
            {
                if (state != State.Stopped)
                {
                    throw new InvalidOperationException("Cannot start when state is " + state);
                }
                // Each start begins a new section: a MediaType frame is needed again and the
                // timestamp history is cleared.
                mediaTypeFrame = null;
                streamInfoFrame = null;
                lastVideoTime = null;
                lastAudioTime = null;
                anyFileBreakSinceStart = false;
                StartFileWriters();
                state = State.Started;
            }
        }

        /// <summary>
        /// State is set to Stopped before the writers are stopped, so it stays Stopped even if
        /// stopping throws.
        /// </summary>
        public void Stop()
        {
            ThrowIfDisposed();
            log.Debug("Stop");
            recordingStreamProvider.RenewalRequested -= OnRecordingStreamProviderOnRenewalRequested;
            lock (syncRoot)
            {
                if (state != State.Started)
                {
                    log.Debug("Ignoring stop because state is {0}", state);
                    return;
                }
                state = State.Stopped;
                StopFileWriters();
            }
        }

        #endregion Public methods

        #region Private fields   

        /// <summary>
        /// Created once per instance; the Debug and Trace calls say which methods ran and why
        /// frames were ignored.
        /// </summary>
        private readonly ILog log = Log.Create();
        private readonly object syncRoot = new object();
        private readonly IRecordingStreamProvider recordingStreamProvider;
        /// <summary>
        /// Asked after each write whether the file should split, and, while a split is pending,
        /// whether it must split before a sync point.
        /// </summary>
        private readonly IFileSplittingStrategyExtended fileSplittingStrategy;
        private readonly IAxisMediaTypeService axisMediaTypeService;
        private readonly IMediaFileFormatHandler mediaFileFormatHandler;

        private bool isDisposed;
        private State state;
        /// <summary>
        /// Non-null only while started and between a successful StartFileWriters and the next
        /// StopFileWriters.
        /// </summary>
        private FileFormatWriter fileFormatWriter;
        private BinaryWriter mediaBinaryWriter;
        private IMediaFormatWriter mediaFormatWriter;
        private BinaryWriter indexBinaryWriter;
        private IIndexFormatWriter indexFormatWriter;
        /// <summary>
        /// Last MediaType frame since Start; null means none yet, and Write then accepts only a
        /// MediaType frame.
        /// </summary>
        private MediaFrame mediaTypeFrame;
        /// <summary>
        /// Last Info frame; it is written again after the media type frame when files split at a
        /// sync point, and it is not cleared on a media type change.
        /// </summary>
        private MediaFrame streamInfoFrame;
        /// <summary>
        /// Null means no video frame since Start or since the last media type change.
        /// </summary>
        private DateTime? lastVideoTime;
        private DateTime? lastAudioTime;
        /// <summary>
        /// Set once the strategy reports that the file should split; cleared only when new file
        /// writers start.
        /// </summary>
        private bool isFileBreakPending;
        /// <summary>
        /// Passed to FileWritingStartedEventArgs so listeners can tell a file made by a break from
        /// the first file after Start.
        /// </summary>
        private bool anyFileBreakSinceStart;

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Adapts an old IFileSplittingStrategy; its MustSplitFile always answers false.
        /// </summary>
        public MultipleFileWriter(
            IRecordingStreamProvider recordingStreamProvider,
            IFileSplittingStrategy fileSplittingStrategy,
            IAxisMediaTypeService axisMediaTypeService,
            IMediaFileFormatHandler mediaFileFormatHandler)
            : this(recordingStreamProvider, new InternalFileSplittingStrategyExtended(fileSplittingStrategy), axisMediaTypeService, mediaFileFormatHandler)
        {
        }

        public MultipleFileWriter(
            IRecordingStreamProvider recordingStreamProvider,
            IFileSplittingStrategyExtended fileSplittingStrategy,
            IAxisMediaTypeService axisMediaTypeService,
            IMediaFileFormatHandler mediaFileFormatHandler)
        {
            log.Debug("Constructing");
            this.recordingStreamProvider = recordingStreamProvider;
            this.fileSplittingStrategy = fileSplittingStrategy;
            this.axisMediaTypeService = axisMediaTypeService;
            this.mediaFileFormatHandler = mediaFileFormatHandler;

            // Make sure these have non-null values, so they are safe to invoke.
            FileWritingStarted += (sender, args) => { };
            FileWritingStopped += (sender, args) => { };
            FileClosed += (sender, args) => { };
            FrameWritingBegin += (sender, args) => { };
            FrameWritingEnd += (sender, args) => { };

            // The empty handlers above let the events be raised without null checks.
            state = State.Stopped;
        }

        #endregion Constructors

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }
                isDisposed = true;
            }
        }

        /// <summary>
        /// Stops the writers if still started, then closes any binary writer left open;
        /// StopFileWriters normally sets both to null first.
        /// </summary>
        private void DisposeManagedResources()
        {
            log.Debug("Disposing");
            recordingStreamProvider.RenewalRequested -= OnRecordingStreamProviderOnRenewalRequested;
            lock (syncRoot)
            {
                if (state == State.Started)
                {
                    state = State.Stopped;
                    StopFileWriters();
                }
            }
            if (mediaBinaryWriter != null)
            {
                try
                {
                    mediaBinaryWriter.Close();
                }
                catch (IOException e)
                {
                    log.Warn("Could not close media file: {0}", e);
                }
            }

            if (indexBinaryWriter != null)
            {
                try
                {
                    indexBinaryWriter.Close();
                }
                catch (IOException e)
                {
                    log.Warn("Could not close media file: {0}", e);
                }
            }
        }
        #endregion IDisposable

        #region Private methods

        /// <summary>
        /// Called at the top of each public method except Dispose, before the lock is taken.
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Renewals that arrive while stopped are ignored; otherwise the current files are closed
        /// and new ones opened under the lock.
        /// </summary>
        private void OnRecordingStreamProviderOnRenewalRequested(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                if (state != State.Started)
                {
                    log.Debug("Ignoring renewal because state is {0}", state);
                    return;
                }

                BreakFiles();
            }
        }

        /// <summary>
        /// The field is set to null even if Close throws an IOException, so the guard in
        /// StartFileWriters passes on the next start.
        /// </summary>
        private void CloseIndexBinaryWriter()
        {
            indexFormatWriter = null;
            try
            {
                indexBinaryWriter.Close();
            }
            catch (IOException e)
            {
                log.Warn("Could not close index file: {0}", e);
            }
            indexBinaryWriter = null;
        }

        /// <summary>
        /// Enforces that each section after Start begins with a MediaType frame.
        /// </summary>
        private void WriteArgumentChecks(MediaFrame mediaFrame)
        {
            if (mediaFrame == null)
            {
                throw new ArgumentNullException("mediaFrame");
            }

            if (mediaTypeFrame == null && mediaFrame.MajorFormat != MajorFormat.MediaType)
            {
                throw new ArgumentException("MajorFormat of first frame in section must be MediaType. Found " + mediaFrame.MajorFormat, "mediaFrame");
            }
        }

        /// <summary>
        /// Video and audio timestamps must each rise strictly, each checked on its own track. For
        /// example, video at 10:00:00.0000000 followed by video at 10:00:00.0000000 throws, while
        /// audio at that same time is accepted. Only the first video frame has to be a sync point;
        /// the first audio frame has no such rule.
        /// </summary>
        private void ThrowIfInvalidTimestamp(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                if (lastVideoTime == null && !mediaFrame.IsSyncPoint)
                {
                    throw new MediaException(string.Format(CultureInfo.InvariantCulture, "First video frame must be sync point."), "mediaFrame");
                }
                if (lastVideoTime != null && mediaFrame.StartTime <= lastVideoTime)
                {
                    throw new MediaException(string.Format(CultureInfo.InvariantCulture, "Video timestamp ({0:HH:mm:ss.fffffff}) is less than or equal to previous video timestamp: ({1:HH:mm:ss.fffffff})", mediaFrame.StartTime, lastVideoTime), "mediaFrame");
                }
            }
            if (mediaFrame.MajorFormat == MajorFormat.Audio && lastAudioTime != null && mediaFrame.StartTime <= lastAudioTime)
            {
                throw new MediaException(string.Format(CultureInfo.InvariantCulture, "Audio timestamp ({0:HH:mm:ss.fffffff}) is less than or equal to previous audio timestamp: ({1:HH:mm:ss.fffffff})", mediaFrame.StartTime, lastAudioTime), "mediaFrame");
            }
        }

        /// <summary>
        /// Asked only once the current file writer reports a start time; once set, the flag stays
        /// set until new writers start.
        /// </summary>
        private void UpdateFileBreakPendingFlag()
        {
            if (fileFormatWriter.StartTime != null && fileSplittingStrategy.ShouldSplitFile(mediaFormatWriter))
            {
                isFileBreakPending = true;
                log.Trace("File break is pending due to large file size.");
            }
        }

        /// <summary>
        /// Non-video frames never end a pending split, because only video frames carry sync points.
        /// </summary>
        private void BreakFilesIfNecessary(MediaFrame mediaFrame)
        {
            // A file break is pending and we're dealing with a video frame (since video frames are the only ones w/ sync points, it does not make sense to break on non video frames).
            if (isFileBreakPending && mediaFrame.MajorFormat == MajorFormat.Video)
            {
                if (mediaFrame.IsSyncPoint)
                {
                    log.Debug("Breaking index and media files after receiving a video sync point.");
                    // After requesting renewal, the saved media type frame and info frame, if any,
                    // are written so the new file can be read from its first frame; the caller
                    // then writes the sync point.
                    recordingStreamProvider.RequestRenewal();
                    fileFormatWriter.Write(mediaTypeFrame);
                    if (streamInfoFrame != null)
                    {
                        fileFormatWriter.Write(streamInfoFrame);
                    }
                }
                else
                {
                    // A forced split closes the current files at once, and the exception keeps
                    // this frame from being written.
                    if (fileSplittingStrategy.MustSplitFile(mediaFormatWriter))
                    {
                        log.Warn("Breaking index and media files without receiving a video sync point.");
                        BreakFiles();

                        throw new MediaException("Must break index and media files without receiving a video sync point.");
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set only if StartFileWriters succeeds; on failure the exception leaves it as
        /// it was.
        /// </summary>
        private void BreakFiles()
        {
            StopFileWriters();
            StartFileWriters();
            anyFileBreakSinceStart = true;
        }

        /// <summary>
        /// Requires both binary writers to have been cleared by a previous stop. The media stream
        /// is opened before the index stream.
        /// </summary>
        private void StartFileWriters()
        {
            if (mediaBinaryWriter != null)
            {
                throw new MediaException("File writers are not correctly stopped.");
            }
            if (indexBinaryWriter != null)
            {
                throw new MediaException("File writers are not correctly stopped.");
            }

            try
            {
                try
                {
                    mediaBinaryWriter = new BinaryWriter(recordingStreamProvider.ProvideMediaStream());
                    mediaFormatWriter = new MediaFormatWriter(mediaFileFormatHandler, mediaBinaryWriter);
                    indexBinaryWriter = new BinaryWriter(recordingStreamProvider.ProvideIndexStream());
                    indexFormatWriter = new IndexFormatWriter(indexBinaryWriter);
                }
                catch (IOException e)
                {
                    // File system errors are turned into MediaException so the cleanup below
                    // handles them.
                    throw new MediaException("Could not start file writers.", e);
                }
                catch (UnauthorizedAccessException e)
                {
                    throw new MediaException("Could not start file writers.", e);
                }
                fileFormatWriter = new FileFormatWriter(recordingStreamProvider.CurrentFileWriterId, mediaFormatWriter, indexFormatWriter);
                log.Debug("file writer is assigned");
                // Handlers are attached before Start so events raised during Start are passed on.
                fileFormatWriter.FileWritingStarted += FileWritingStartedHandler;
                fileFormatWriter.FileWritingStopped += FileWritingStoppedHandler;
                fileFormatWriter.FrameWritingBegin += FrameWritingBeginHandler;
                fileFormatWriter.FrameWritingEnd += FrameWritingEndHandler;
                fileFormatWriter.Start();
                // The pending break is cleared only once the new writer has started.
                isFileBreakPending = false;
            }
            catch (MediaException)
            {
                log.Info("Close resources");
                // Cleans up whatever was opened: the file writer if Start failed, then any binary
                // writer still open. The provider's streams are then reset and the exception is
                // rethrown.
                StopFileWriters();
                if (indexBinaryWriter != null)
                {
                    CloseIndexBinaryWriter();
                }
                if (mediaBinaryWriter != null)
                {
                    CloseMediaBinaryWriter();
                }
                this.recordingStreamProvider.ResetStreams();
                throw;
            }
        }

        /// <summary>
        /// Builds the start event from the saved media type frame. Video information must be
        /// present; audio is reported as None when missing. Width and height are cast to int, which
        /// drops any fraction.
        /// </summary>
        private void FileWritingStartedHandler(object sender, FileWritingEventArgs e)
        {
            var writer = (FileFormatWriter)sender;

            IReadOnlyList<AxisMediaType> mediaTypes = axisMediaTypeService.GetMediaTypes(mediaTypeFrame);

            VideoInformation videoInformation = axisMediaTypeService.TryGetVideoInformation(mediaTypes);
            AudioInformation audioInformation = axisMediaTypeService.TryGetAudioInformation(mediaTypes);

            VideoTransformationMatrix transformationMatrix = null;
            if (writer.VideoInfo != null)
            {
                transformationMatrix = writer.VideoInfo.TransformationMatrix;
            }

            AudioEncoding audioEncoding = audioInformation == null ? AudioEncoding.None : audioInformation.AudioEncoding;

            Asserter.Requires(videoInformation != null);
            var args = new FileWritingStartedEventArgs(writer.FileWriterId,
                                                       e.Timestamp,
                                                       anyFileBreakSinceStart,
                                                       videoInformation.VideoEncoding,
                                                       (int)videoInformation.Resolution.Width,
                                                       (int)videoInformation.Resolution.Height,
                                                       audioEncoding,
                                                       transformationMatrix);

            FileWritingStarted(this, args);
        }

        /// <summary>
        /// Reports the writer's id, the stop time and its video frame count.
        /// </summary>
        private void FileWritingStoppedHandler(object sender, FileWritingEventArgs e)
        {
            var writer = (FileFormatWriter)sender;

            var args = new FileWritingStoppedEventArgs(writer.FileWriterId, e.Timestamp, writer.VideoFrameCounter);
            FileWritingStopped(this, args);
        }

        private void FrameWritingBeginHandler(object sender, FrameWritingBeginEventArgs e)
        {
            FrameWritingBegin(this, e);
        }

        private void FrameWritingEndHandler(object sender, EventArgs e)
        {
            FrameWritingEnd(this, e);
        }

        /// <summary>
        /// Does nothing when no file writer is open. The finally block detaches the handlers and
        /// closes both binary writers even if Stop throws. In that case FileClosed is not raised.
        /// </summary>
        private void StopFileWriters()
        {
            log.Debug("Stopping file writers");
            if (fileFormatWriter != null)
            {
                recordingStreamProvider.ResetStreams();
                // Kept because the field is set to null in the finally block, while FileClosed
                // still needs the writer's id.
                var tempFileFormatWriter = fileFormatWriter;
                try
                {
                    fileFormatWriter.Stop();
                }
                finally
                {
                    fileFormatWriter.FileWritingStarted -= FileWritingStartedHandler;
                    fileFormatWriter.FileWritingStopped -= FileWritingStoppedHandler;
                    fileFormatWriter.FrameWritingBegin -= FrameWritingBeginHandler;
                    fileFormatWriter.FrameWritingEnd -= FrameWritingEndHandler;
                    fileFormatWriter = null;
                    CloseMediaBinaryWriter();
                    CloseIndexBinaryWriter();
                }
                FileClosed(this, new FileClosedEventArgs(tempFileFormatWriter.FileWriterId));
            }
        }

        /// <summary>
        /// The field is set to null even when Close throws an IOException, matching
        /// CloseIndexBinaryWriter.
        /// </summary>
        private void CloseMediaBinaryWriter()
        {
            mediaFormatWriter = null;
            try
            {
                mediaBinaryWriter.Close();
            }
            catch (IOException e)
            {
                log.Warn("Could not close media file: {0}", e);
            }
            mediaBinaryWriter = null;
        }

        #endregion Private methods
    }
}
