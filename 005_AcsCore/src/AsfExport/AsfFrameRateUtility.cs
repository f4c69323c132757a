using System;
using System.Runtime.CompilerServices;

using Axis.Core.Contracts;

using CA.Core.Text;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// Static class representing the ASF frame rate utility.
    /// </summary>
    public static class AsfFrameRateUtility
    {
        /// <summary>
        /// Gets the frame rate attribute for a certain frames per second value.
        /// </summary>
        /// <param name="fps">The frames per second.</param>
        /// <returns>The frame rate attribute or null if no frames per second.</returns>
        public static string GetFrameRateAttribute(double? fps)
        {
            // A null rate gives null, and the caller then leaves the frame rate attribute out of
            // the file.
            if (fps != null)
            {
                return GetFrameRateAttribute(GetRoundedFramesPerSecond((double)fps));
            }

            return null;
        }

        /// <summary>
        /// Rounds a frame rate to the nearest key frame rate.
        /// </summary>
        /// <param name="fps">The frame rate to round.</param>
        /// <returns>The rounded frame rate.</returns>
        private static double GetRoundedFramesPerSecond(double fps)
        {
            // Snaps to the nearest quarter frame; 29.97 becomes 30.0 and 12.4 becomes 12.5, with
            // ties going to the even quarter.
            return Math.Round(fps * 4.0, MidpointRounding.ToEven) / 4.0;
        }

        /// <summary>
        /// Gets the frame rate attribute for a certain frames per second value.
        /// </summary>
        /// <param name="framesPerSecond">The frames per second.</param>
        /// <returns>The frame rate attribute.</returns>
        private static string GetFrameRateAttribute(double framesPerSecond)
        {
            // Zero or negative rates fail here, since doubling them could never reach a whole
            // number.
            Parameter.Requires(framesPerSecond > 0);

            // multiply fps with 2 until we dont have a fraction
            int nbrOfTwos = 0;
            // The cap of ten doublings stops the loop even when the value never becomes whole.
            while (nbrOfTwos <= 10 && !IsWholeNumber(framesPerSecond))
            {
                framesPerSecond = 2 * framesPerSecond;
                nbrOfTwos++;
            }

            // The denominator is twice the doubling count, not two to the power of that count.
            // 12.5 doubles once into "25:2", but 7.25 doubles twice into "29:4".
            int denominator = nbrOfTwos == 0 ? 1 : nbrOfTwos * 2;

            // Formatted with the invariant culture, so the decimal separator does not depend on
            // the machine's locale.
            return Txt.I($"{framesPerSecond}:{denominator}");
        }

        /// <summary>
        /// Determines if a value represents a whole number or not.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>True if the value represents a whole number; otherwise, false.</returns>
        private static bool IsWholeNumber(double value)
        {
            // The cast to int truncates, and the difference must be below double.Epsilon, so in
            // practice only an exact whole value counts.
            return Math.Abs(value - (int)value) < double.Epsilon;
        }
    }
}
