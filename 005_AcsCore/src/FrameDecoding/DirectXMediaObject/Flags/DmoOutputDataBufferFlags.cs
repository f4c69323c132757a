using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Specifies output data flags.
    /// </summary>
    [Flags]
    public enum DmoOutputDataBufferFlags
    {
        /// <summary>
        /// When InComplete is set, ProcessOutput must be called again to collect the remaining data
        /// before more input is given.
        /// </summary>
        None = 0,

        // The buffer contains the start of a new key frame.
        SyncPoint = 1,

        // The timeStamp member of the DmoOutputDataBuffer structure contains a valid time stamp.
        Time = 2,

        // The timelength member of the DmoOutputDataBuffer structure contains a valid time duration.
        TimeLength = 4,

        // The DMO has more output data available.
        InComplete = 0x1000000
    }
}
