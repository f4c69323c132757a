/*
 * Bit flags that describe a DMO input stream. Each value is a separate bit, so several can be
 * combined in one value.
 */
using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Specifies input stream characteristics.
    /// </summary>
    [Flags]
    public enum DmoInputStreamInfoFlags
    {
        None                  = 0,
        WholeSamples          = 1,
        SingleSamplePerBuffer = 2,
        FixedSampleSize       = 4,
        HoldsBuffers          = 8
    }
}
