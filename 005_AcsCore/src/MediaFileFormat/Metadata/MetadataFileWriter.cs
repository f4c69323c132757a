/*
 * Writes incoming metadata frames into a recording stream obtained from an
 * IRecordingStreamProvider, using one BinaryWriter and MetadataFormatWriter pair at a time. Start
 * opens the first pair and subscribes to the provider's RenewalRequested event. Each renewal
 * closes the current pair and opens a new stream, while Stop or Dispose closes the pair and
 * unsubscribes. Write, Flush, renewal and state changes share one lock. Write requires strictly
 * increasing metadata timestamps across renewals until the next Start. When a format writer emits
 * its version header, this class re-raises that as FileWritingStarted with the provider's current
 * file writer id.
 */
using System;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata
{
    public class MetadataFileWriter : IFlushableMediaFrameWriteFilter
    {
        private enum State { Stopped, Started }

        private readonly ILog log = Log.Create();
        /// <summary>
        /// Supplies each new metadata stream and the id reported in FileWritingStarted; its
        /// RenewalRequested event drives file breaks.
        /// </summary>
        private readonly IRecordingStreamProvider recordingStreamProvider;

        private readonly object syncRoot = new object();

        private State state;
        private IMetadataFormatWriter metadataFormatWriter;
        private BinaryWriter metadataBinaryWriter;
        private bool isDisposed;
        /// <summary>
        /// Start time of the last metadata frame written since Start, or null before the first one.
        /// Renewals do not clear it, so ordering is checked across files.
        /// </summary>
        private DateTime? lastMetadataTime;

        public MetadataFileWriter(IRecordingStreamProvider recordingStreamProvider)
        {
            this.recordingStreamProvider = recordingStreamProvider;
        }

        /// <summary>
        /// Raised on the thread calling Write while the lock is held, when the first metadata frame
        /// reaches a newly opened format writer, so at most once per opened stream.
        /// </summary>
        public event EventHandler<MetadataFileWritingStartedEventArgs> FileWritingStarted;

        public void Start()
        {
            ThrowIfDisposed();

            log.Debug("Start");

            recordingStreamProvider.RenewalRequested += OnRecordingStreamProviderOnRenewalRequested;

            lock (syncRoot)
            {
                if (state == State.Started)
                {
                    throw new InvalidOperationException("Cannot start when state is " + state);
                }

                // Clearing the last time lets the first frame after a restart carry any timestamp.
                lastMetadataTime = null;

                // The stream is opened before the state flips, so a failure here leaves the writer
                // Stopped.
                StartFileWriter();

                state = State.Started;
            }
        }

        public void Stop()
        {
            ThrowIfDisposed();

            log.Debug("Stop");

            recordingStreamProvider.RenewalRequested -= OnRecordingStreamProviderOnRenewalRequested;

            lock (syncRoot)
            {
                if (state == State.Stopped)
                {
                    log.Debug("Ignoring stop because state is {0}", state);
                    return;
                }

                state = State.Stopped;

                StopFileWriter();
            }
        }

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

                // Throws MediaException for an out-of-order metadata frame, so nothing is written
                // and lastMetadataTime keeps its value.
                CheckTimestamps(mediaItem);

                // Frames of any other major format pass the timestamp check and are dropped here.
                if (mediaItem.MajorFormat == MajorFormat.Metadata)
                {
                    metadataFormatWriter.AddMetadataFrame(mediaItem);
                    lastMetadataTime = mediaItem.StartTime;
                }
            }
        }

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
                    // Flush failures are logged as warnings and not rethrown to the caller.
                    metadataFormatWriter.Flush();
                }
                catch (MediaException e)
                {
                    log.Warn("Could not flush data to recording files: {0}", e);
                }
            }
        }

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

        protected virtual void OnFileWritingStarted()
        {
            // The id is read from the provider at the moment the event fires, so it reflects the
            // stream in use then.
            RaiseEvent(FileWritingStarted, new MetadataFileWritingStartedEventArgs(recordingStreamProvider.CurrentFileWriterId));
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private void DisposeManagedResources()
        {
            recordingStreamProvider.RenewalRequested -= OnRecordingStreamProviderOnRenewalRequested;

            lock (syncRoot)
            {
                // Disposal does not go through StopFileWriter. It marks the state Stopped, so
                // later Write, Flush and renewal calls are ignored, and disposes the binary
                // writer.
                state = State.Stopped;

                if (metadataBinaryWriter != null)
                {
                    metadataBinaryWriter.Dispose();
                    metadataBinaryWriter = null;
                }
            }
        }

        /// <summary>
        /// Runs on the provider's thread and takes syncRoot, so it does not overlap Write or Stop.
        /// </summary>
        private void OnRecordingStreamProviderOnRenewalRequested(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                // Renewals that arrive before Start or after Stop are ignored.
                if (state != State.Started)
                {
                    log.Debug("Ignoring renewal because state is {0}", state);
                    return;
                }

                BreakFiles();
            }
        }

        private void StartFileWriter()
        {
            // A non-null binary writer means the previous pair was not stopped. StopFileWriter
            // clears it, which is why BreakFiles stops before it starts.
            if (metadataBinaryWriter != null)
            {
                throw new MediaException("File writers are not correctly stopped.");
            }

            try
            {
                metadataBinaryWriter = new BinaryWriter(recordingStreamProvider.ProvideMetadataStream());
                // MetadataFormatWriter rejects a stream whose position is not 0, so the provider
                // must hand out a fresh stream each time.
                metadataFormatWriter = new MetadataFormatWriter(metadataBinaryWriter);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not start file writers.", e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MediaException("Could not start file writers.", e);
            }

            log.Debug("file writer is assigned");
            // The event fires later, when the first frame makes the format writer emit its version
            // header.
            metadataFormatWriter.FileWritingStarted += FileWritingStartedHandler;
        }

        private void StopFileWriter()
        {
            log.Debug("Stopping file writers");

            if (metadataBinaryWriter != null)
            {
                try
                {
                    // Pending data is flushed before closing; a flush failure is only logged, so
                    // the stream still gets closed.
                    metadataFormatWriter.Flush();
                }
                catch (MediaException e)
                {
                    Log.Warn("Failed to flush metadata format writer: {0}", e);
                }

                // Detaching the handler stops the discarded format writer from reaching
                // FileWritingStarted.
                metadataFormatWriter.FileWritingStarted -= FileWritingStartedHandler;

                metadataFormatWriter = null;

                try
                {
                    metadataBinaryWriter.Close();
                }
                catch (IOException e)
                {
                    log.Warn("Could not close metadata file: {0}", e);
                }

                metadataBinaryWriter = null;
            }
        }

        private void FileWritingStartedHandler(object sender, EventArgs e)
        {
            OnFileWritingStarted();
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void CheckTimestamps(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat != MajorFormat.Metadata)
            {
                return;
            }

            if (!lastMetadataTime.HasValue)
            {
                return;
            }

            // Equal timestamps are rejected too. For example, after 10:00:00.5, a frame at
            // 10:00:00.5 or 10:00:00.4 throws, while 10:00:00.6 passes.
            if (mediaFrame.StartTime <= lastMetadataTime.GetValueOrDefault())
            {
                throw new MediaException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Metadata timestamp ({0:HH:mm:ss.fffffff}) is less than or equal to previous metadata timestamp: ({1:HH:mm:ss.fffffff})",
                        mediaFrame.StartTime,
                        lastMetadataTime),
                    "mediaFrame");
            }
        }

        private void BreakFiles()
        {
            // Runs under the lock from the renewal handler. It flushes and closes the current
            // stream, then asks the provider for a new one. An exception from opening the new
            // stream propagates to whoever raised RenewalRequested.
            StopFileWriter();
            StartFileWriter();
        }
    }
}
