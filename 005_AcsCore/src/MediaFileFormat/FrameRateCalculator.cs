/*
 * Estimates a frame rate from successive frame timestamps. It smooths the time between frames
 * exponentially and returns the inverse. The first Append only stores a time. The second sets the
 * interval directly, and later appends mix each new interval into the average. EvaluateAppend
 * computes the rate the next timestamp would give without changing any state.
 */
using System;
using Axis.Core.Contracts;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// The frame counterpart of DataRateCalculator: keeps an exponentially smoothed average of the
    /// interval between frames; the rate is its inverse.
    /// </summary>
    internal class FrameRateCalculator
    {
        private readonly double smoothingFactor;

        private double currentSecondsPerSample;
        private DateTime latestSampleTime;

        public FrameRateCalculator(double smoothingFactor)
        {
            // The factor must lie in [0, 1]. At 1 only the latest interval counts; at 0 the
            // average keeps the second sample's interval.
            Parameter.Requires(smoothingFactor >= 0);
            Parameter.Requires(smoothingFactor <= 1);

            this.smoothingFactor = smoothingFactor;

            Reset();
        }

        public double CurrentFrameRate
        {
            get
            {
                // Gives 0 until two samples have arrived, instead of dividing by zero.
                if (currentSecondsPerSample == 0)
                    return 0;

                return 1 / currentSecondsPerSample;
            }
        }

        public void Append(DateTime timestamp)
        {
            // DateTime.MinValue marks that no sample has been seen yet.
            if (latestSampleTime != DateTime.MinValue)
            {
                var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                // A zero average is treated as "not set yet". With a factor of 0.5 and frames at
                // 0, 40 and 120 ms, the average goes 0.04 s (25 fps) and then 0.5 × 0.08 + 0.5 ×
                // 0.04 = 0.06 s (about 16.7 fps).
                currentSecondsPerSample = currentSecondsPerSample == 0
                    ? secondsSinceLastSample
                    : CalculateCurrentSecondsPerSample(secondsSinceLastSample);
            }

            latestSampleTime = timestamp;
        }

        public double EvaluateAppend(DateTime timestamp)
        {
            if (latestSampleTime == DateTime.MinValue)
                return 0;

            var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
            var secondsPerSample = currentSecondsPerSample == 0
                ? secondsSinceLastSample
                : CalculateCurrentSecondsPerSample(secondsSinceLastSample);
            return 1 / secondsPerSample;
        }

        public void Reset()
        {
            currentSecondsPerSample = 0;
            latestSampleTime = DateTime.MinValue;
        }

        private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample)
        {
            return smoothingFactor * secondsSinceLastSample + (1 - smoothingFactor) * currentSecondsPerSample;
        }

        private double GetSecondsSinceLastSample(DateTime sampleTime)
        {
            return (sampleTime - latestSampleTime).TotalSeconds;
        }
    }
}
