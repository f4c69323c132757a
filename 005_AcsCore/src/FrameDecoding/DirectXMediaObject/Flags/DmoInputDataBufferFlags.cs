using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Specifies input data flags.
    /// </summary>
    [Flags]
    public enum DmoInputDataBufferFlags
    {
        /// <summary>
        /// Flag values must match the native definitions bit for bit, because they are passed
        /// straight through ProcessInput.
        /// </summary>
        None = 0,

        // The buffer contains the start of a new key frame.
        SyncPoint = 1,

        // The timeStamp member of the DmoInputDataBuffer structure contains a valid time stamp.
        Time = 2,

        // The timelength member of the DmoInputDataBuffer structure contains a valid time duration.
        TimeLength = 4
    }
}
