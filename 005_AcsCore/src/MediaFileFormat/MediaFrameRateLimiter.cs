/*
 * Decides frame by frame whether a timestamped media frame should pass so that the kept frames
 * stay near a frames-per-second Limit, and keeps the state behind that decision. A caller asks
 * ShouldInclude and then reports the outcome through Include or Exclude, which feed two frame-rate
 * calculators and track the latest timestamp. After an exclusion, non-sync frames are dropped
 * until the next sync point, and timestamps must strictly increase across all three calls. Reset
 * restores the initial state, in which a sync point is required first.
 */
using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
	public class MediaFrameRateLimiter : IMediaFrameRateLimiter
	{
		/// <summary>
		/// Fed by Include only, so it measures the rate of frames actually kept; Exclude and
		/// ShouldInclude only evaluate against it.
		/// </summary>
		private readonly FrameRateCalculator effectiveFrameRateCalculator;
		/// <summary>
		/// Fed with every sync point, whether included or excluded, so it reflects the rate of sync
		/// points offered rather than kept.
		/// </summary>
		private readonly FrameRateCalculator syncPointFrameRateCalculator;
		private readonly ILog log = Log.Create();
		private double limit;
		/// <summary>
		/// Reset sets this, so the first frame after construction or Reset must be a sync point;
		/// Exclude sets it again after each dropped frame.
		/// </summary>
		private bool isWaitingForSyncPoint;
		private DateTime latestTimestamp;

		public MediaFrameRateLimiter(double effectiveSmoothingFactor = 0.03, double syncPointSmoothingFactor = 0.3)
		{
			Parameter.Requires(effectiveSmoothingFactor >= 0.0);
			Parameter.Requires(effectiveSmoothingFactor <= 1.0);
			Parameter.Requires(syncPointSmoothingFactor >= 0.0);
			Parameter.Requires(syncPointSmoothingFactor <= 1.0);
			effectiveFrameRateCalculator = new FrameRateCalculator(effectiveSmoothingFactor);
			syncPointFrameRateCalculator = new FrameRateCalculator(syncPointSmoothingFactor);
			Reset();
		}

		public double Limit
		{
			get => limit;
			set
			{
				Parameter.Requires(value > 0.0);
				log.Debug("Set video frame rate limit: {0:F1} fps", value);
				limit = value;
			}
		}

		public bool IsFrameRateLimited { get; private set; }

		/// <summary>
		/// Allows 1% over the set limit, e.g. Limit 10 gives 10.1. Until Limit is set, limit is 0,
		/// so this is 0.
		/// </summary>
		private double EffectiveLimit => Limit * 1.01;

		/// <summary>
		/// Throws if a non-sync frame arrives while a sync point is still awaited, so callers
		/// should go through ShouldInclude first.
		/// </summary>
		public void Include(DateTime timestamp, bool isSyncPoint)
		{
			ThrowIfDecreasingTimestamp(timestamp);
			if (isWaitingForSyncPoint && !isSyncPoint)
			{
				throw new MediaException("Received non sync point when waiting for sync point.");
			}

			isWaitingForSyncPoint = false;
			LogIncludingFrame(timestamp, isSyncPoint);
			effectiveFrameRateCalculator.Append(timestamp);
			if (isSyncPoint)
			{
				syncPointFrameRateCalculator.Append(timestamp);
			}

			latestTimestamp = timestamp;
		}

		public void Exclude(DateTime timestamp, bool isSyncPoint)
		{
			ThrowIfDecreasingTimestamp(timestamp);
			if (isSyncPoint)
			{
				syncPointFrameRateCalculator.Append(timestamp);
			}

			var evaluatedFrameRate = effectiveFrameRateCalculator.EvaluateAppend(timestamp);
			LogExcludingFrame(timestamp, isSyncPoint, evaluatedFrameRate);
			isWaitingForSyncPoint = true;
			IsFrameRateLimited = true;
			latestTimestamp = timestamp;
		}

		/// <summary>
		/// Only evaluates the calculators and does not advance latestTimestamp, so the following
		/// Include or Exclude with the same timestamp still passes the strict timestamp check.
		/// </summary>
		public bool ShouldInclude(DateTime timestamp, bool isSyncPoint)
		{
			// A sync point clears the wait here even if it is then refused, in which case the
			// caller's Exclude sets the wait again.
			if (isSyncPoint)
			{
				isWaitingForSyncPoint = false;
			}

			if (isWaitingForSyncPoint)
			{
				return false;
			}

			ThrowIfDecreasingTimestamp(timestamp);
			var evaluatedFrameRate = effectiveFrameRateCalculator.EvaluateAppend(timestamp);
			// A sync point is dropped only if both the sync-point rate and the kept-frame rate
			// would exceed the limit, so sync points are kept more readily than other frames.
			var shouldExcludeSyncPoint = isSyncPoint &&
			                             ShouldExcludeSyncPoint(
				                             syncPointFrameRateCalculator.EvaluateAppend(timestamp),
				                             evaluatedFrameRate);

			// A non-sync frame is dropped if either the current sync-point rate or the kept-frame
			// rate would exceed the limit.
			var shouldExcludeNonSyncPoint = !isSyncPoint &&
			                                ShouldExcludeNonSyncPoint(evaluatedFrameRate);
			return !shouldExcludeSyncPoint && !shouldExcludeNonSyncPoint;
		}

		public void Reset()
		{
			effectiveFrameRateCalculator.Reset();
			syncPointFrameRateCalculator.Reset();
			isWaitingForSyncPoint = true;
			latestTimestamp = DateTime.MinValue;
		}

		private void LogIncludingFrame(DateTime timestamp, bool isSyncPoint)
		{
			log.Trace(
				"Including {0:HH:mm:ss.fffffff}, sync point {1}, effective rate {2:F2}, sync rate: {3:F2}",
				timestamp, isSyncPoint, effectiveFrameRateCalculator.CurrentFrameRate,
				syncPointFrameRateCalculator.CurrentFrameRate);
		}

		private void LogExcludingFrame(DateTime timestamp, bool isSyncPoint,
			double evaluatedFrameRate)
		{
			log.Trace(
				"Excluding {0:HH:mm:ss.fffffff}, sync point {1}, effective rate {2:F2}, sync rate: {3:F2}",
				timestamp, isSyncPoint, evaluatedFrameRate,
				syncPointFrameRateCalculator.CurrentFrameRate);
		}

		private bool ShouldExcludeSyncPoint(double evaluatedSyncPointFrameRate, double evaluatedFrameRate)
		{
			return evaluatedSyncPointFrameRate > EffectiveLimit &&
			       evaluatedFrameRate > EffectiveLimit;
		}

		private bool ShouldExcludeNonSyncPoint(double evaluatedFrameRate)
		{
			return syncPointFrameRateCalculator.CurrentFrameRate > EffectiveLimit ||
			       evaluatedFrameRate > EffectiveLimit;
		}

		private void ThrowIfDecreasingTimestamp(DateTime timestamp)
		{
			// Equal timestamps also throw. After Reset, only a timestamp of exactly
			// DateTime.MinValue fails.
			if (timestamp <= latestTimestamp)
			{
				throw new MediaException("Timestamp {0:HH:mm:ss.fffffff} should be higher than latest timestamp {1:HH:mm:ss.fffffff}.",
					timestamp, latestTimestamp);
			}
		}
	}
}
