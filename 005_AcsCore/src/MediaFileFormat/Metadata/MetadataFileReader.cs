/*
 * Plays back stored metadata frames one Read at a time, bounded by a stop time. Every ending
 * becomes an end-of-stream frame rather than an exception. Callers set the stop time with
 * SetTimeInterval while stopped, call Start, then call Read repeatedly. EndStreaming or
 * AbortStreaming closes the underlying reader and returns the instance to Stopped with the stop
 * time reset. All state changes and reads happen under one lock. latestFrame both records the last
 * frame handed out and tells Read whether a file still has to be loaded.
 */
using System;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Extensions.System;

namespace AcsCore.MediaFileFormat.Metadata
{
    public class MetadataFileReader : IMetadataFileReader
    {
        private enum State { Stopped, Started }

        private readonly ILog log = Log.Create();

        private readonly object syncRoot = new object();
        private bool isDisposed;

        private MetadataFormatReader metadataFormatReader;
        private BinaryReader metadataBinaryReader;
        private State state;
        private MediaFrame latestFrame;
        /// <summary>
        /// DateTime.MinValue until SetTimeInterval sets it; InternalEndStreaming resets it to that
        /// value.
        /// </summary>
        private DateTime currentStopTime;

        public MetadataFileReader()
        {
            log.Debug("Constructing");
            state = State.Stopped;
            currentStopTime = DateTime.MinValue;
        }

        public MediaFrame Read()
        {
            ThrowIfDisposed();

            lock (syncRoot)
            {
                // Before Start, or after streaming is ended, callers get an Unknown end-of-stream
                // frame instead of an exception.
                if (state != State.Started)
                {
                    return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Unknown);
                }

                // A null latestFrame means Start has just run and no file has been opened yet.
                if (latestFrame == null)
                {
                    // We can get a null result when there are no recordings.
                    bool succeededToLoadFirstFile = LoadFirstFile();
                    if (!succeededToLoadFirstFile)
                    {
                        var frame = MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.NoData);
                        // Storing the NoData frame makes latestFrame non-null, so the next Read
                        // takes the branch below and, with no format reader open, returns null.
                        latestFrame = frame;
                        return frame;
                    }
                }
                else if (metadataFormatReader == null)
                {
                    return null;
                }

                var metadataFrame = ReadNextFrame();
                latestFrame = metadataFrame;

                log.Trace("Read {0}", metadataFrame);
                // PostCheckFrame can throw after latestFrame has already been updated, so a
                // rejected frame still counts as the latest one.
                PostCheckFrame(metadataFrame);
                return metadataFrame;
            }
        }

        public void Start()
        {
            log.Debug("Start");
            ThrowIfDisposed();

            lock (syncRoot)
            {
                if (state != State.Stopped)
                {
                    throw new InvalidOperationException("Cannot start when state is " + state);
                }

                state = State.Started;
                // Clearing latestFrame makes the next Read go through file loading again.
                latestFrame = null;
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

        public void SetTimeInterval(DateTime startTime, DateTime stopTime)
        {
            log.Debug("Set time interval {0} ({1}) - {2} ({3}). ", startTime.ToDetailedString(), startTime.Kind, stopTime.ToDetailedString(), stopTime.Kind);

            lock (syncRoot)
            {
                if (state != State.Stopped)
                {
                    throw new InvalidOperationException("Cannot set time interval when state is " + state);
                }

                // Only the stop time is kept; the start time is logged but not stored.
                currentStopTime = stopTime;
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
                    log.Debug("Disposing");

                    if (metadataBinaryReader != null)
                    {
                        metadataBinaryReader.Close();
                    }
                }
            }

            isDisposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                log.Error("Instance is disposed.");
                throw new ObjectDisposedException(string.Format(CultureInfo.InvariantCulture, "{0}", GetType().Name));
            }
        }

        private bool LoadFirstFile()
        {
            return false;
        }

        private void CloseFileReader()
        {
            // Acts only while a format reader is open. Afterwards both reader fields are null, and
            // because latestFrame then holds the returned end frame, later Reads return null until
            // Start runs again.
            if (metadataFormatReader != null)
            {
                metadataFormatReader = null;

                // The base stream is flushed before the binary reader closes it.
                metadataBinaryReader.BaseStream.Flush();
                metadataBinaryReader.Close();
                metadataBinaryReader = null;
            }
        }

        private void InternalEndStreaming()
        {
            ThrowIfDisposed();

            lock (syncRoot)
            {
                CloseFileReader();

                state = State.Stopped;
                currentStopTime = DateTime.MinValue;
            }
        }

        private MediaFrame ReadNextFrame()
        {
            // A frame whose start time equals the stop time was the last one to hand out, so this
            // call ends the stream normally.
            if (latestFrame != null && latestFrame.StartTime == currentStopTime)
            {
                CloseFileReader();
                return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Normal);
            }

            MediaFrame metadataFrame;
            try
            {
                metadataFrame = metadataFormatReader.GetFrame();
            }
            catch (MediaException e)
            {
                // A read failure does not propagate; it becomes a NotCompletedStream end frame and
                // goes through the end-of-file handling below.
                log.Warn("Could not read media frame: {0}", e);
                metadataFrame = MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.NotCompletedStream);
            }

            if (metadataFrame.MajorFormat == MajorFormat.EndOfStream)
            {
                // ReadWhenEndOfStream returns another NotCompletedStream end frame, so the reader
                // is closed and that frame is returned.
                metadataFrame = ReadWhenEndOfStream();
                if (metadataFrame.MajorFormat == MajorFormat.EndOfStream)
                {
                    CloseFileReader();
                    return metadataFrame;
                }
            }

            // Frames past the stop time are not returned; they end the stream. For example, with
            // stop time 12:00:00, a frame at 12:00:01 yields a Normal end frame. With the default
            // MinValue stop time, any frame with a later start ends the stream.
            if (metadataFrame.StartTime > currentStopTime)
            {
                CloseFileReader();
                return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Normal);
            }

            return metadataFrame;
        }

        private MediaFrame ReadWhenEndOfStream()
        {
            return MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.NotCompletedStream);
        }

        private static void PostCheckFrame(MediaFrame mediaFrame)
        {
            // Frames whose start time is DateTime.MinValue skip the kind check; any other frame
            // must be Utc, or MediaException is thrown.
            if (mediaFrame.StartTime == DateTime.MinValue)
            {
                return;
            }

            if (mediaFrame.StartTime.Kind != DateTimeKind.Utc)
            {
                throw new MediaException("Invalid start time kind detected. Expected Utc, found: {0}", mediaFrame.StartTime.Kind);
            }
        }
    }
}
