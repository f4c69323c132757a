using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using AcsCore.FrameDecoding;
using AcsCore.FrameDecoding.DirectXMediaObject;
using AcsCore.FrameEncoding;
using AcsCore.FrameProcessing;

using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

using AXISFILEWRITERLib;

using CA.Core.OS;
using CA.Core.Text;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Writer filter implementation that writes MediaFrames to an ASF file.
    /// </summary>
    public class AsfWriter : IWriteFilter<MediaFrame>
    {
        /// <summary>
        /// Seven fractional digits keep the full tick precision. The literal 'Z' is only correct
        /// for UTC values.
        /// </summary>
        private const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff'Z'";
        private readonly string filePath;
        private readonly AxisExportAttributes exportAttributes;
        private readonly AsfDigitalSignatureAttributes digitalSignatureAttributes;
        private readonly FrameProcessingConfiguration frameProcessingConfiguration;
        private readonly IAxisMediaTypeService axisMediaTypeService;
        private readonly ILog log = Log.Create();
        /// <summary>
        /// Frames received before the stream start time is known wait here, and are flushed in
        /// arrival order once it is set.
        /// </summary>
        private readonly Queue<MediaFrame> frameQueue = new Queue<MediaFrame>();
        private State state;
        private AxisFileWriter axisFileWriter;
        private DateTime? firstFrameTime;
        private MediaFrame mediaTypeFrame;
        private VideoInformation videoInformation;
        private FrameDecoder frameDecoder;
        private FrameEncoder frameEncoder;
        private FrameProcessor frameProcessor;
        private DateTime? lastVideoTime;
        private DateTime? lastAudioTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsfWriter" /> class.
        /// </summary>
        /// <param name="filePath">
        /// The full file path to the AXIS ASF file.
        /// </param>
        /// <param name="axisMediaTypeService">
        /// The axis media type service.
        /// </param>
        /// <param name="exportAttributes">
        /// The attributes.
        /// </param>
        /// <param name="digitalSignatureAttributes">
        /// The digital signature attributes.
        /// </param>
        /// <param name="frameProcessingConfiguration">
        /// The frame processing configuration.
        /// </param>
        public AsfWriter(IAxisMediaTypeService axisMediaTypeService, string filePath, AxisExportAttributes exportAttributes = null, AsfDigitalSignatureAttributes digitalSignatureAttributes = null, FrameProcessingConfiguration frameProcessingConfiguration = null)
        {
            log.Debug("Constructing");
            this.axisMediaTypeService = axisMediaTypeService;
            this.filePath = filePath;
            this.exportAttributes = exportAttributes;
            this.digitalSignatureAttributes = digitalSignatureAttributes;
            this.frameProcessingConfiguration = frameProcessingConfiguration;

            // A writer starts in Stopped and becomes Started only through Start.
            this.state = State.Stopped;
        }

        /// <summary>
        /// The state of an ASF Writer.
        /// </summary>
        private enum State
        {
            Stopped = 0,

            Started = 1
        }
        
        /// <summary>
        /// Gets a value indicating whether recordings can be done with options that do not use file buffering or not.
        /// </summary>
        private static bool DoNotUseFileBuffering => Environment.OSVersion.Version < WindowsVersion.WindowsVistaVersion;

        /// <summary>
        /// Determines whether this instance can export to ASF file.
        /// </summary>
        /// <returns>True if it can export to ASF; otherwise, false.</returns>
        public static bool CheckRecordingCapability()
        {
            // Creates a short-lived instance only for the check and releases it straight away.
            var axisFileWriter = (AxisFileWriter)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("FFBCF410-CF16-4391-AB6C-B5613061EDA8")));
            var result = axisFileWriter.CheckRecordingCapability();
            Marshal.FinalReleaseComObject(axisFileWriter);

            return result;
        }
        
        /// <summary>
        /// Starts the ASF writer.
        /// </summary>
        public void Start()
        {
            log.Debug("Start");

            if (this.state != State.Stopped)
            {
                throw new InvalidOperationException("Cannot start when state is " + this.state);
            }

            // The state is set before the capability check, so a failed check still leaves the
            // writer Started and Stop will finalize and release it.
            this.state = State.Started;

            this.axisFileWriter = (AxisFileWriter)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("FFBCF410-CF16-4391-AB6C-B5613061EDA8")));
            if (!this.axisFileWriter.CheckRecordingCapability())
            {
                throw new InvalidOperationException("Windows Media Format Runtime is not available.");
            }

            if (this.digitalSignatureAttributes != null)
            {
                this.axisFileWriter.AddSignature = true;
                this.axisFileWriter.SignaturePassword = this.digitalSignatureAttributes.Password;
            }

            if (DoNotUseFileBuffering)
            {
                Log.Info("Do not use file buffering since OS is older then Vista");
                // The value is a COM writer option flag that is set only on systems older than
                // Vista.
                this.axisFileWriter.Options = 2;
            }

            // Clears the timing and media type state, so one instance can be started again after a
            // Stop.
            this.firstFrameTime = null;
            this.mediaTypeFrame = null;
            this.lastVideoTime = null;
            this.lastAudioTime = null;
        }

        /// <summary>
        /// Stops the ASF writer.
        /// </summary>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: Actions has to be taken here. ")]
        public void Stop()
        {
            log.Debug("Stop");

            if (this.state != State.Started)
            {
                this.log.Debug("Ignoring stop because state is {0}", this.state);
                return;
            }

            // Marks the writer stopped first, so a second Stop or any later Write is ignored.
            this.state = State.Stopped;

            this.log.Debug("FileWriter end record");
            try
            {
                // A COM failure while finalizing is only logged, so the codec objects below are
                // still disposed and the COM object is released.
                this.axisFileWriter.EndRecording();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // This should not happen, but is not severe enough to report in the UI because the file should be playbackable anyway.
                this.log.Warn("Error when finalizing file. {0}", ex);
            }

            this.frameDecoder?.Dispose();
            this.frameProcessor?.Dispose();
            this.frameEncoder?.Dispose();
            Marshal.FinalReleaseComObject(this.axisFileWriter);
        }

        /// <summary>
        /// Writes a media frame to the ASF file.
        /// </summary>
        /// <param name="mediaItem">The media frame to write.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: One of the MajorFormats are unexpected. ")]
        public void Write(MediaFrame mediaItem)
        {
            Parameter.RequiresNotNull(mediaItem);
            this.log.Trace(mediaItem);

            if (this.state != State.Started)
            {
                this.log.Debug("Ignoring write because state is {0}", this.state);
                return;
            }

            // The first frame must be the CompositeVideo media type, and any later media type must
            // equal it.
            this.ThrowIfInvalidMediaType(mediaItem);

            this.RetrieveMediaTypeInformation(mediaItem);

            // Once the start time is known, the queued frames go out first, so the output keeps
            // the order the frames arrived in.
            if (this.IsStreamStartTimeSet())
            {
                this.WriteFrameQueue();
                this.WriteMediaFrame(mediaItem);
            }
            else
            {
                this.AddToFrameQueue(mediaItem);

                // stream start time must be set on the first content message, since it is used to set
                // the starting time of the file writer.
                if (IsContentFrame(mediaItem))
                {
                    this.SetStreamStartTime(mediaItem);
                    // Attributes are set before the queue is flushed, so they exist before
                    // BeginRecord runs for the queued media type frame.
                    this.TrySetAttributes(this.exportAttributes, this.axisFileWriter);
                }
            }
        }

        private void WriteMediaFrame(MediaFrame mediaFrame)
        {
            // Video must begin with a sync point and strictly increase in time; audio must
            // strictly increase in time.
            this.ThrowIfInvalidContentFrame(mediaFrame);

            switch (mediaFrame.MajorFormat)
            {
                case MajorFormat.CompositeVideo:
                    if (this.frameProcessingConfiguration != null)
                    {
                        // When overlays are configured, the file is started with an MJPEG media
                        // type matching the re-encoded frames instead of the source type.
                        mediaFrame = this.InitializeVideoProcessing(mediaFrame);
                    }
                    else if (this.exportAttributes != null && !this.exportAttributes.IsAudioEnabled)
                    {
                        // The media type is rebuilt with video only, so the file gets no audio
                        // stream.
                        mediaFrame = this.RemoveAudioFromMediaFrame(mediaFrame);
                    }

                    // Every CompositeVideo frame that reaches here calls BeginRecord, so only one
                    // should arrive per recording.
                    this.WriteMediaType(mediaFrame);
                    break;
                case MajorFormat.Video:
                    this.WriteVideo(mediaFrame);
                    break;
                case MajorFormat.Audio:
                    if (this.exportAttributes != null && !this.exportAttributes.IsAudioEnabled)
                    {
                        // Audio frames are dropped silently, not rejected, when audio is disabled.
                        return;
                    }

                    this.WriteAudio(mediaFrame);
                    break;
                case MajorFormat.MetaData:
                case MajorFormat.CompositeMetaData:
                case MajorFormat.Text:
                // These formats are accepted but nothing of them is written to the file.
                case MajorFormat.UserData:
                    break;
                default:
                    throw new AsfWriteException(Txt.I($"Unexpected major format in file: { mediaFrame.MajorFormat.GetDescription() }"));
            }
        }

        /// <summary>
        /// Removes the audio from media frame.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <returns>The media frame without audio.</returns>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: This method should not throw an exception, since transcoding is not needed to export file. ")]
        private MediaFrame RemoveAudioFromMediaFrame(MediaFrame mediaFrame)
        {
            try
            {
                // If anything fails, the original frame is returned unchanged, so the export goes
                // on with audio in the media type.
                var bytes = mediaFrame.GetData();
                var mediaTypes = this.axisMediaTypeService.GetMediaTypes(bytes);
                var stream = this.axisMediaTypeService.TryGetVideoType(mediaTypes);
                if (stream == null)
                {
                    throw new MediaException("This stream should have video.");
                }

                mediaFrame = this.axisMediaTypeService.CreateMediaTypeFrame(stream);
            }
            catch (MediaException ex)
            {
                Log.Warn("Unable to remove Audio from media frame. {0}", ex);
            }

            return mediaFrame;
        }

        /// <summary>
        /// Intialized all object regarding video decoding, processing and encoding.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <returns>The media typed media frame.</returns>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: This method should not throw an exception, since transcoding is not needed to export file. ")]
        private MediaFrame InitializeVideoProcessing(MediaFrame mediaFrame)
        {
            try
            {
                var bytes = mediaFrame.GetData();
                var mediaTypes = this.axisMediaTypeService.GetMediaTypes(bytes);
                var mediaType = this.axisMediaTypeService.TryGetVideoType(mediaTypes);
                if (mediaType == null)
                {
                    throw new MediaException("This stream should have video.");
                }

                // On failure after this point, the objects created here are released and the
                // original frame is returned.
                this.frameDecoder = new FrameDecoder(this.axisMediaTypeService, mediaType);
                this.frameDecoder.SetToLowCpuUsage();
                var videoInformation = this.axisMediaTypeService.GetVideoInformation(mediaType);
                // The decoder outputs RGB32 so the processor can draw overlays before the MJPEG
                // encoder runs.
                using (AmMediaType outputFormat = this.frameDecoder.GetMatchingOutputMediaType(MediaSubtypes.Rgb32))
                {
                    this.frameProcessor = new FrameProcessor(outputFormat, videoInformation.Resolution, this.frameProcessingConfiguration);
                    var encodingMediaType = this.axisMediaTypeService.CreateMjpegVideoType(videoInformation.Resolution, null, videoInformation.FrameRate);
                    this.frameEncoder = new FrameEncoder();
                    return this.axisMediaTypeService.CreateMediaTypeFrame(encodingMediaType);
                }
            }
            catch (MediaException ex)
            {
                Log.Warn("Unable to setup transcoding. {0}", ex);
                this.frameDecoder?.Dispose();
                this.frameDecoder = null;
                this.frameProcessor?.Dispose();
                this.frameProcessor = null;
                this.frameEncoder?.Dispose();
                this.frameEncoder = null;
            }

            return mediaFrame;
        }

        /// <summary>
        /// Tries to set file attributes.
        /// </summary>
        /// <param name="attributes">
        /// The attributes.
        /// </param>
        /// <param name="fileWriter">
        /// The file writer.
        /// </param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: SetTransformTable throws if transform table is too big. All other Sets will throw too if something goes wrong. It is better to continue the export even if this fails. ")]
        private void TrySetAttributes(AxisExportAttributes attributes, AxisFileWriter fileWriter)
        {
            // This checks the field, not the parameter, though the callers pass the same object.
            if (this.exportAttributes == null)
            {
                return;
            }

            // Relies on RetrieveVideoInformation having already run for the media type frame.
            Resolution resolution = this.videoInformation.Resolution;
            IAxisAttributeStore store = fileWriter.AttributeStore;
            // Uses the time of the first content frame, or the export start time when overlays are
            // on, not attributes.StartTime.
            store.Set("Axis/StartTime", FormatUtcDateTime(this.firstFrameTime));
            store.Set("WM/ToolName", "AXIS Camera Station");
            store.Set("Axis/CameraId", attributes.CameraId);
            store.Set("Axis/CameraName", attributes.CameraName);
            // StopTime must have DateTimeKind.Utc, or FormatUtcDateTime throws.
            store.Set("Axis/StopTime", FormatUtcDateTime(attributes.StopTime));
            if (!string.IsNullOrWhiteSpace(attributes.TriggerName))
            {
                store.Set("Axis/TriggerName", attributes.TriggerName);
            }

            store.Set("Axis/TiltOrientation", attributes.TiltOrientation);
            store.Set("Axis/FrameWidth", resolution.Width);
            store.Set("Axis/FrameHeight", resolution.Height);
            if (attributes.VideoPort != null)
            {
                store.Set("Axis/VideoPort", attributes.VideoPort);
            }

            var frameRate = AsfFrameRateUtility.GetFrameRateAttribute(this.videoInformation.FrameRate);
            if (frameRate != null)
            {
                store.Set("Axis/FrameRate", frameRate);
            }

            if (attributes.IsFisheye)
            {
                store.Set("Axis/IsFisheye", true);
                store.Set("Axis/LensProfile", attributes.LensProfile);
            }

            var transformTable = attributes.GetTransformTable();
            if (transformTable != null)
            {
                // A table larger than 0xFFFF bytes is split into several numbered attributes.
                WritePartitionedTransformTable(store, transformTable);
            }

            if (!string.IsNullOrWhiteSpace(attributes.Notes))
            {
                store.Set("Axis/BookmarkNotes0", attributes.Notes);
            }
        }

        /// <summary>
        /// Stores media type information and adds it to our internal state.
        /// </summary>
        /// <param name="mediaFrame">The MediaType frame.</param>
        private void RetrieveMediaTypeInformation(MediaFrame mediaFrame)
        {
            // Only the first media type frame is kept, but video information is refreshed from
            // every CompositeVideo frame.
            if (mediaFrame.MajorFormat == MajorFormat.CompositeVideo)
            {
                if (this.mediaTypeFrame == null)
                {
                    this.mediaTypeFrame = mediaFrame;
                }

                this.RetrieveVideoInformation(mediaFrame);
            }
        }

        /// <summary>
        /// Adds a MediaFrame to the frame queue.
        /// </summary>
        /// <param name="mediaFrame">The MediaFrame.</param>
        private void AddToFrameQueue(MediaFrame mediaFrame)
        {
            this.frameQueue.Enqueue(mediaFrame);
        }

        /// <summary>
        /// Writes the frame queue.
        /// </summary>
        private void WriteFrameQueue()
        {
            while (this.frameQueue.Any())
            {
                var queuedFrame = this.frameQueue.Dequeue();
                this.WriteMediaFrame(queuedFrame);
            }
        }

        /// <summary>
        /// Formats a DateTime as UTC DateTime in the format needed for ASF.
        /// </summary>
        /// <param name="date">The date to be formatted.</param>
        /// <returns>A string representing the date and time.</returns>
        private static string FormatUtcDateTime(DateTime? date)
        {
            if (date == null)
            {
                return string.Empty;
            }

            // Local or unspecified times are rejected, because the format string appends 'Z'.
            Parameter.Requires(((DateTime)date).Kind == DateTimeKind.Utc);
            return ((DateTime)date).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats a DateTime in the format needed for ASF when it's already known that it is in UTC format.
        /// </summary>
        /// <param name="date">The date to be formatted.</param>
        /// <returns>A string representing the date and time.</returns>
        private static string FormatDateTime(DateTime date)
        {
            // No Kind check is made, so this is used only for error messages.
            return date.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the information in the video compiled media type.
        /// </summary>
        /// <param name="mediaFrame">The MediaFrame.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: One of the MajorFormats are unexpected. ")]
        private void RetrieveVideoInformation(MediaFrame mediaFrame)
        {
            IReadOnlyList<AxisMediaType> mediaTypes = this.axisMediaTypeService.GetMediaTypes(mediaFrame);

            this.videoInformation = this.axisMediaTypeService.TryGetVideoInformation(mediaTypes);
        }

        /// <summary>
        /// Writes the MediaType.
        /// </summary>
        /// <param name="mediaFrame">The MediaFrame.</param>
        private void WriteMediaType(MediaFrame mediaFrame)
        {
            this.log.Debug("FileWriter begin record to {0}", this.filePath);
            try
            {
                // Any COM failure here is wrapped so callers only have to handle
                // AsfWriteException.
                this.axisFileWriter.BeginRecord(this.filePath, mediaFrame.GetData());
            }
            catch (COMException e)
            {
                throw new AsfWriteException("Could not start writing to AXIS File Writer.", e);
            }
        }

        /// <summary>
        /// Writes a video frame.
        /// </summary>
        /// <param name="mediaFrame">The MediaFrame.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: Impossible to prevent AxisFileWriter from throwing COMExceptions or a specific exception being thrown from framework. ")]
        private void WriteVideo(MediaFrame mediaFrame)
        {
            Parameter.Requires(mediaFrame.MajorFormat == MajorFormat.Video);
            byte[] encodedFrame = null;

            if (this.frameProcessingConfiguration != null)
            {
                // Every frame is decoded, even frames before the export start, so the decoder
                // keeps its reference frames.
                IMediaBuffer frameBuffer = this.frameDecoder?.Decode(mediaFrame);

                // Frames before the export start are dropped after decoding, but they still update
                // lastVideoTime for the timestamp order checks.
                if (mediaFrame.StartTime < this.exportAttributes.StartTime)
                {
                    // to have something that we can use for calculating positions for burned in labels.
                    this.lastVideoTime = mediaFrame.StartTime;
                    return;
                }

                this.frameProcessor?.Process(mediaFrame, frameBuffer);

                IMediaBuffer encodedMediaBuffer = this.frameEncoder?.Encode(mediaFrame);

                if (encodedMediaBuffer != null)
                {
                    IntPtr ptr;
                    uint cbBufferLength;
                    encodedMediaBuffer.GetBufferAndLength(out ptr, out cbBufferLength);

                    // Copies the native encoder buffer into managed memory before it is handed to the
                    // COM writer.
                    encodedFrame = new byte[(int)cbBufferLength];
                    Marshal.Copy(ptr, encodedFrame, 0, (int)cbBufferLength);
                }
            }

            this.lastVideoTime = mediaFrame.StartTime;

            try
            {
                // Stream number 1 is video and 2 is audio; the sample time is in 100-ns ticks from
                // firstFrameTime.
                this.axisFileWriter.WriteStreamSample((ushort)1, this.GetSampleTime(mediaFrame), 0, encodedFrame != null ? encodedFrame : mediaFrame.GetData());
            }
            catch (COMException e)
            {
                throw new AsfWriteException("Could not write video frame to AXIS File Writer.", e);
            }
        }

        /// <summary>
        /// Writes an audio frame.
        /// </summary>
        /// <param name="mediaFrame">The MediaFrame.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: Impossible to prevent AxisFileWriter from throwing COMExceptions or a specific exception being thrown from framework. ")]
        private void WriteAudio(MediaFrame mediaFrame)
        {
            Parameter.Requires(mediaFrame.MajorFormat == MajorFormat.Audio);

            // The time is recorded before the pre-start check, so skipped audio still counts for
            // the monotonic check.
            this.lastAudioTime = mediaFrame.StartTime;

            if (this.frameProcessingConfiguration != null && mediaFrame.StartTime < this.exportAttributes.StartTime)
            {
                return;
            }

            try
            {
                this.axisFileWriter.WriteStreamSample((ushort)2, this.GetSampleTime(mediaFrame), 0, mediaFrame.GetData());
            }
            catch (COMException e)
            {
                throw new AsfWriteException("Could not write audio frame to AXIS File Writer.", e);
            }
        }

        /// <summary>
        /// Throws if invalid content frame.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: Logic is more readable when assigned to variables and compared to. ")]
        private void ThrowIfInvalidContentFrame(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                // With overlays, a frame before the export start that is skipped still sets
                // lastVideoTime, so only the very first video frame must be a sync point.
                if (this.lastVideoTime == null && mediaFrame.IsSyncPoint == false)
                {
                    throw new AsfWriteException(Txt.I($"First video frame must be sync point: { mediaFrame }"));
                }

                if (this.lastVideoTime != null)
                {
                    var actual = mediaFrame.StartTime;
                    var lastFrameTime = this.lastVideoTime;
                    if (actual <= lastFrameTime)
                    {
                        string format = "Video timestamp {0} is less than or equal to previous video timestamp: {1}";
                        throw new AsfWriteException(string.Format(CultureInfo.InvariantCulture, format, FormatDateTime(mediaFrame.StartTime), FormatDateTime((DateTime)this.lastVideoTime)));
                    }
                }
            }

            if (mediaFrame.MajorFormat == MajorFormat.Audio && this.lastAudioTime != null)
            {
                var actual = mediaFrame.StartTime;
                var lastFrameTime = this.lastAudioTime;
                if (actual <= lastFrameTime)
                {
                    string format = "Audio timestamp {0} is less than or equal to previous audio timestamp: {1}.";
                    throw new AsfWriteException(string.Format(CultureInfo.InvariantCulture, format, FormatDateTime(mediaFrame.StartTime), FormatDateTime((DateTime)this.lastAudioTime)));
                }
            }
        }

        /// <summary>
        /// Throws if invalid media type.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: Parsing a frames data and searching for a specific byte is not possible without data corruption. ")]
        private void ThrowIfInvalidMediaType(MediaFrame mediaFrame)
        {
            // Metadata frames are never checked against the media type rule, even before a media
            // type has arrived.
            if (mediaFrame.MajorFormat == MajorFormat.MetaData)
            {
                return;
            }

            if (!this.IsMediaTypeReceived() && mediaFrame.MajorFormat != MajorFormat.CompositeVideo)
            {
                throw new AsfWriteException("MajorFormat of first frame must be MediaType. Found " + mediaFrame.MajorFormat.GetDescription());
            }

            if (mediaFrame.MajorFormat == MajorFormat.CompositeVideo && this.IsMediaTypeReceived() && !this.mediaTypeFrame.Equals(mediaFrame))
            {
                throw new AsfWriteException("Different MediaType received.");
            }
        }

        /// <summary>
        /// Gets the time relative to the first message.
        /// </summary>
        /// <param name="mediaFrame">
        /// The media message.
        /// </param>
        /// <returns>
        /// The sample time as a 100-nanosecond relative time.
        /// </returns>
        [SuppressMessage("AxisRules", "AP0005:DoNotUnconditionallySuppressMessage", Justification = "Jdoe: The actions taken are correct despite analyser warning. Constructor for exception might not valid arguments. ")]
        private ulong GetSampleTime(MediaFrame mediaFrame)
        {
            Parameter.Requires(this.firstFrameTime != null);
            var firstFrameTime = (DateTime)this.firstFrameTime;
            // Frames earlier than the start time would give a negative offset, which cannot be
            // stored as a ulong.
            if (mediaFrame.StartTime < firstFrameTime)
            {
                throw new AsfWriteException(
                    "The media frame time {0} is less than the start time of the recording {1}. MajorFormat: {2}", 
                    FormatDateTime(mediaFrame.StartTime), 
                    FormatDateTime(firstFrameTime), 
                    mediaFrame.MajorFormat.GetDescription());
            }

            var timeDiff = mediaFrame.StartTime - firstFrameTime;
            // For example, a frame 2.5 s after the start gives 25,000,000 ticks.
            return Convert.ToUInt64(timeDiff.Ticks);
        }

        /// <summary>
        /// Sets the stream start time.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        private void SetStreamStartTime(MediaFrame mediaFrame)
        {
            if (this.frameProcessingConfiguration != null)
            {
                // With overlays, the file timeline starts at the requested export start, and
                // earlier frames are only decoded.
                this.firstFrameTime = this.exportAttributes.StartTime;
            }
            else
            {
                this.firstFrameTime = mediaFrame.StartTime;
            }
        }

        /// <summary>
        /// Determines whether or not the stream start time is set.
        /// </summary>
        /// <returns>True if stream start time is set; otherwise, false.</returns>
        private bool IsStreamStartTimeSet()
        {
            return this.firstFrameTime != null;
        }

        private static bool IsContentFrame(MediaFrame mediaFrame)
        {
            // CompositeMetaData can set the start time, though nothing of it is written to the file.
            return mediaFrame.MajorFormat == MajorFormat.Video || mediaFrame.MajorFormat == MajorFormat.Audio || mediaFrame.MajorFormat == MajorFormat.CompositeMetaData;
        }

        /// <summary>
        /// Determines whether or not the media type has been received.
        /// </summary>
        /// <returns>True if the media type has been received; otherwise, false.</returns>
        private bool IsMediaTypeReceived()
        {
            return this.mediaTypeFrame != null;
        }

        /// <summary>
        /// Writes a partitioned transform table.
        /// </summary>
        /// <param name="attributeStore">The attribute store.</param>
        /// <param name="transformTable">The transform table.</param>
        private static void WritePartitionedTransformTable(IAxisAttributeStore attributeStore, byte[] transformTable)
        {
            Parameter.RequiresNotNull(transformTable);

            // Setting the transform table as a value bigger than 0xFFFF is not supported.
            var nbrOfPartitions = (int)Math.Ceiling(transformTable.Length / (double)0xFFFF);
            var remainingTransformTableBytes = transformTable.Length;

            // Round up the partition count (rounded down value is bounded by Int32).
            for (var i = 0; i < nbrOfPartitions; i++)
            {
                var partitionLength = Math.Min(remainingTransformTableBytes, 0xFFFF);
                var transform = new byte[partitionLength];
                // The source offset is the part index times 0xFFFF, so every part except the last
                // is full.
                Array.Copy(transformTable, 0xFFFF * i, transform, 0, partitionLength);
                // Parts are named TransformTable0, TransformTable1 and so on, in order.
                attributeStore.Set(string.Format(CultureInfo.InvariantCulture, "Axis/TransformTable{0}", i), transform);
                remainingTransformTableBytes -= partitionLength;
            }
        }
    }
}
