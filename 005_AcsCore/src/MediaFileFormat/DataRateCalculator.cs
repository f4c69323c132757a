/*
 * Keeps a running estimate of data per second from timestamped sample sizes, using exponential
 * smoothing. Append blends each sample's size and each gap since the previous sample into smoothed
 * averages, and CurrentDataRate divides the two. EvaluateAppend runs the same blend on copies to
 * preview the rate without changing state. Reset returns to the "no sample yet" state, which the
 * constructor also uses.
 */
using System;
using Axis.Core;
using Axis.Core.Contracts;

namespace AcsCore.MediaFileFormat
{
	internal class DataRateCalculator
	{
		/// <summary>
		/// Weight of the newest sample, in [0,1]: 1 tracks only the latest sample, while 0 keeps
		/// the first interval and the first size forever.
		/// </summary>
		private readonly double smoothingFactor;

		/// <summary>
		/// Smoothed gap between samples; zero until a second sample has arrived with a non-zero
		/// gap.
		/// </summary>
		private double currentSecondsPerSample;
		private double currentDataPerSample;
        /// <summary>
        /// DateTime.MinValue marks that no sample has been appended since the last Reset.
        /// </summary>
        private DateTime latestSampleTime;

        public DataRateCalculator(double smoothingFactor)
		{
            Parameter.Requires(smoothingFactor >= 0);
            Parameter.Requires(smoothingFactor <= 1);

            this.smoothingFactor = smoothingFactor;

			Reset();
		}

		public double CurrentDataRate
		{
			get
			{
				// Returns zero instead of dividing by zero before any interval is known.
				if (currentSecondsPerSample == 0)
					return 0;

				return currentDataPerSample/currentSecondsPerSample;
			}
		}

		public void Append(DateTime timestamp, int size)
		{
            // The first sample only records its time and size, because no interval exists yet.
            if (latestSampleTime == DateTime.MinValue)
                currentDataPerSample = size;
            else if (currentSecondsPerSample == 0)
            {
                // The second sample seeds the interval with the raw, unsmoothed gap, while the
                // size is already blended with the first size. If that gap is zero, the interval
                // stays zero and the next sample takes this branch again.
                currentSecondsPerSample = GetSecondsSinceLastSample(timestamp);
                currentDataPerSample = CalculateCurrentDataPerSample(size);
            }
            else
            {
                var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                currentSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample);
                currentDataPerSample = CalculateCurrentDataPerSample(size);
            }
            latestSampleTime = timestamp;
		}

        /// <summary>
        /// Mirrors Append's three branches on local values and returns the rate that would result,
        /// leaving every field untouched; before any sample it returns 0.
        /// </summary>
        public double EvaluateAppend(DateTime timestamp, int size)
        {
            if (latestSampleTime == DateTime.MinValue)
                return 0;
            if (currentSecondsPerSample == 0)
            {
                var temporarySecondsPerSample = GetSecondsSinceLastSample(timestamp);
                var temporaryDataPerSample = CalculateCurrentDataPerSample(size);
                return temporaryDataPerSample/temporarySecondsPerSample;
            }
            else
            {
                var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                var newCurrentSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample);
                var newCurrentDataPerSample = CalculateCurrentDataPerSample(size);
                return newCurrentDataPerSample/newCurrentSecondsPerSample;
            }
        }

		public void Reset()
		{
			currentSecondsPerSample = 0;
			currentDataPerSample = 0;
            // Restores the MinValue marker so the next Append is treated as a first sample.
            latestSampleTime = DateTime.MinValue;
		}

		private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample)
		{
			// Example with factor 0.5: sample sizes 100 at 0 s, 200 at 2 s and 100 at 6 s give an
			// interval of 2, then 0.5*4+0.5*2 = 3 s. Sizes give 150, then 0.5*100+0.5*150 = 125,
			// so the rate is 125/3 ≈ 41.7.
			return smoothingFactor*secondsSinceLastSample + (1 - smoothingFactor)*currentSecondsPerSample;
		}

		private double GetSecondsSinceLastSample(DateTime sampleTime)
		{
            return (sampleTime - latestSampleTime).TotalSeconds;
		}

		private double CalculateCurrentDataPerSample(int size)
		{
			// Same blend as the interval, applied to sample sizes.
			return smoothingFactor*size + (1 - smoothingFactor)*currentDataPerSample;
		}
	}
}
