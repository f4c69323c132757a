/*
 * Hands out frames to one consumer of a shared frame source. Read first returns the init frames,
 * fetched once from the provider, then blocks on the shared frame counter and asks the provider
 * for the frame at this output's state. Frames before the first sync point are skipped. Frames
 * before the preroll position are dropped if they are audio, and marked as preroll otherwise.
 * EndStreaming or AbortStreaming cancels a pending wait so that Read returns null, and Dispose
 * runs the stream-stopped callback once.
 */
using System;
using System.Collections.Generic;
using Axis.MediaStreaming;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CA.Core.Threading;
using System.Threading;

namespace AcsCore.MediaStreaming
{
    internal class MediaFrameSplitterOutput :
        IMediaFrameSplitterOutput
    {
        readonly ILog log =
           Log.Create();

        readonly ISplitterOutputFrameProvider splitterOutputFrameProvider;
        readonly SplitterOutputState splitterOutputState;
        readonly TimeSpan? availableFrameTimeout;
        readonly Action streamStoppedAction;
        readonly CancellationTokenSource cts;

        bool isDisposed;

        IReadOnlyList<MediaFrame> initFrames;
        bool hasSentSyncPoint;
        /// <summary>
        /// Index of the next init frame to return. Start does not reset it, so the init frames go
        /// out once per instance.
        /// </summary>
        int currentInitFrameIndex;

        public MediaFrameSplitterOutput(
           ISplitterOutputFrameProvider splitterOutputFrameProvider,
           SplitterOutputState splitterOutputState,
           Action streamStoppedAction,
           TimeSpan? availableFrameTimeout)
        {
            Parameter.RequiresNotNull(splitterOutputFrameProvider);
            Parameter.RequiresNotNull(splitterOutputState);
            Parameter.RequiresNotNull(streamStoppedAction);

            log.Debug("Constructing");

            this.splitterOutputFrameProvider = splitterOutputFrameProvider;
            this.splitterOutputState = splitterOutputState;
            this.availableFrameTimeout = availableFrameTimeout;
            this.streamStoppedAction = streamStoppedAction;

            cts = new CancellationTokenSource();
        }

        public void Start()
        {
            ThrowIfDisposed();

            log.Debug("Start");

            hasSentSyncPoint = false;
        }

        public MediaFrame Read()
        {
            ThrowIfDisposed();

            try
            {
                var ct = cts.Token;

                // Init frames come first; reading waits for regular frames only after all of them
                // have been returned.
                return TryGetInitFrame(ct) ?? GetNextFrame(ct);
            }
            catch (MediaException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                log.Debug("Read was canceled");
                return null;
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                throw new MediaException("Could not read frame.", e);
            }
        }

        public void EndStreaming()
        {
            ThrowIfDisposed();

            log.Debug("End streaming");

            cts.Cancel();
        }

        public void AbortStreaming()
        {
            ThrowIfDisposed();

            log.Debug("Abort streaming");

            cts.Cancel();
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                log.Debug("Disposing");

                cts.Dispose();

                // Runs only on the first Dispose call, because isDisposed is checked above.
                streamStoppedAction();
            }

            isDisposed = true;
        }

        void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        MediaFrame TryGetInitFrame(CancellationToken ct)
        {
            if (initFrames == null)
            {
                initFrames = GetInitFrames(ct);
            }

            if (currentInitFrameIndex < initFrames.Count)
            {
                return initFrames[currentInitFrameIndex++];
            }

            return null;
        }

        IReadOnlyList<MediaFrame> GetInitFrames(CancellationToken ct)
        {
            try
            {
                // Blocks on the async call. The AggregateException wrapper is removed below, so
                // the caller sees the provider's own exception.
                return splitterOutputFrameProvider.GetInitFramesAsync(ct).Result;
            }
            catch (AggregateException e)
            {
                throw ExceptionHelper.PreserveStackTrace(e.InnerException);
            }
        }

        MediaFrame GetNextFrame(CancellationToken ct)
        {
            MediaFrame frame;

            do
            {
                // Each pass waits for a frame to become available. When no timeout is set it
                // passes -1 ms, the value .NET waits treat as no limit. A skipped frame loops back
                // to wait again.
                if (!splitterOutputState.FrameCounter.Wait(availableFrameTimeout ?? TimeSpan.FromMilliseconds(-1), ct))
                {
                    throw new MediaException("Awaiting available frame timed out.");
                }

                frame = TryGetNextFrame();
            }
            while (frame == null);

            return frame;
        }

        MediaFrame TryGetNextFrame()
        {
            // Taken before GetFrame, so the preroll check uses the position at which this frame
            // was requested.
            var nextReadPosition = splitterOutputState.NextReadPosition;

            var frame = splitterOutputFrameProvider.GetFrame(splitterOutputState);

            if (frame.IsSyncPoint)
            {
                hasSentSyncPoint = true;
            }
            else if (!hasSentSyncPoint)
            {
                // Until a sync point has been sent, non-sync frames are skipped, so the consumer
                // starts on a sync point.
                return null;
            }

            if (IsPreRoll(nextReadPosition))
            {
                if (frame.MajorFormat == MajorFormat.Audio)
                {
                    // Discard audio frame. We're only interested in the video frame.
                    return null;
                }

                frame = GetAsPreRollFrame(frame);
            }

            return frame;
        }

        bool IsPreRoll(uint nextReadPosition)
        {
            return nextReadPosition < splitterOutputState.PreRollBeforePosition;
        }

        static MediaFrame GetAsPreRollFrame(MediaFrame frame)
        {
            // Copies every field except the third constructor argument, which is set to true to
            // mark the frame as preroll.
            return new MediaFrame(frame.MajorFormat, frame.IsSyncPoint, true, frame.StartTime, frame.Data);
        }
    }
}
