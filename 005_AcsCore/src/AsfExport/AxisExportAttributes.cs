using System;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Contains Axis-specific attributes to be added the ASF file header.
    /// </summary>
    public class AxisExportAttributes
    {
        /// <summary>
        /// The transform table attribute (serialized fisheye data).
        /// </summary>
        private readonly byte[] transformTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisExportAttributes"/> class.
        /// </summary>
        /// <param name="videoPort">The video port.</param>
        /// <param name="cameraId">The camera id.</param>
        /// <param name="cameraName">The camera name.</param>
        /// <param name="tiltOrientation">The tilt orientation.</param>
        /// <param name="triggerName">The event trigger.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="stopTime">The stop time.</param>
        /// <param name="isFisheye">True if fisheye view enabled; otherwise, false.</param>
        /// <param name="lensProfile">The lens profile.</param>
        /// <param name="transformTable">The transform table.</param>
        /// <param name="notes">The notes.</param>
        /// <param name="isAudioEnabled">True if audio is enabled; otherwise, false</param>
        public AxisExportAttributes(string videoPort, string cameraId, string cameraName, uint tiltOrientation, string triggerName, DateTime startTime, DateTime stopTime, bool isFisheye, string lensProfile, byte[] transformTable, string notes, bool isAudioEnabled)
        {
            this.VideoPort = videoPort;
            this.CameraId = cameraId;
            this.CameraName = cameraName;
            this.TiltOrientation = tiltOrientation;
            this.TriggerName = triggerName;
            // StartTime is used only when frame processing is configured, as the file start and
            // the cut-off for earlier frames.
            this.StartTime = startTime;
            // StopTime must be UTC, because the writer formats it with a trailing 'Z'.
            this.StopTime = stopTime;
            this.IsFisheye = isFisheye;
            this.LensProfile = lensProfile;
            // The array is stored and returned without a copy, so changes the caller makes to it
            // show up in the export.
            this.transformTable = transformTable;
            this.Notes = notes;
            this.IsAudioEnabled = isAudioEnabled;
        }

        /// <summary>
        /// Gets the video port.
        /// </summary>
        public string VideoPort { get; }

        /// <summary>
        /// Gets the camera id.
        /// </summary>
        public string CameraId { get; }

        /// <summary>
        /// Gets the camera name.
        /// </summary>
        public string CameraName { get; }

        /// <summary>
        /// Gets the tilt orientation.
        /// </summary>
        public uint TiltOrientation { get; }

        /// <summary>
        /// Gets the event trigger.
        /// </summary>
        public string TriggerName { get; }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        public DateTime StartTime { get; }

        /// <summary>
        /// Gets the stop time.
        /// </summary>
        public DateTime StopTime { get; }

        /// <summary>
        /// Gets a value indicating whether is fisheye is enabled.
        /// </summary>
        public bool IsFisheye { get; }

        /// <summary>
        /// Gets the lens profile.
        /// </summary>
        public string LensProfile { get; }

        /// <summary>
        /// Gets the notes.
        /// </summary>
        public string Notes { get; }

        /// <summary>
        /// Gets a value indicating whether audio is enabled.
        /// </summary>
        public bool IsAudioEnabled { get; }

        /// <summary>
        /// Gets the transform table.
        /// </summary>
        /// <returns>The transform table.</returns>
        public byte[] GetTransformTable()
        {
            // May be null; the writer then writes no TransformTable attributes.
            return this.transformTable;
        }
    }
}
