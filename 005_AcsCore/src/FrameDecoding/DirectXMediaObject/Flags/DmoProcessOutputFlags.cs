using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Specifies output data flags.
    /// </summary>
    [Flags]
    public enum DmoProcessOutputFlags
    {
        // No flags are set.
        None = 0,

        // Discard output if the client does not supply an output buffer.
        DiscardWhenNoBuffer = 1 // DMO_PROCESS_OUTPUT_DISCARD_WHEN_NO_BUFFER
    }
}
