using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Describes whether the DMO can accept input data.
    /// </summary>
    [Flags]
    public enum DmoInputStatusFlags
    {
        /// <summary>
        /// When AcceptData is clear, ProcessOutput has to drain the decoder before more input is
        /// given.
        /// </summary>
        None = 0,

        // Accepts data.
        AcceptData = 1
    }
}
