/*
 * Bit flags that describe a DMO output stream. Each value is its own bit, so for example
 * WholeSamples | FixedSampleSize is 5.
 */
using System;

namespace AcsCore.FrameDecoding.DirectXMediaObject.Flags
{
    /// <summary>
    /// Describes output stream characteristics.
    /// </summary>
    [Flags]
    public enum DmoOutputStreamInfoFlags
    {
        None                  = 0,
        WholeSamples          = 1,
        SingleSamplePerBuffer = 2,
        FixedSampleSize       = 4,
        Discardable           = 8,
        Optional              = 16
    }
}
