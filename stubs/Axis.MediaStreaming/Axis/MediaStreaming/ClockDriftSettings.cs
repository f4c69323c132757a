// Stand-in for the maker's Axis.MediaStreaming library: ClockDriftSettings, written from AcsCore's callers.
using System;

namespace Axis.MediaStreaming
{
    public class ClockDriftSettings
    {
        public ClockDriftSettings(TimeSpan tolerance)
        {
            Tolerance = tolerance;
        }

        public TimeSpan Tolerance { get; }
    }
}
