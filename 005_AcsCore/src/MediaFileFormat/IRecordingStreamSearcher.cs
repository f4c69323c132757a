using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines the properties and methods of a class that takes care of searching for
    /// stream pairs that contains data from a recording file.
    /// </summary>
    public interface IRecordingStreamSearcher
    {
        /// <summary>
        /// Tries to get a recording stream pair for the recording file located at the provided location.
        /// </summary>
        /// <param name="timestamp">The playback start time.</param>
        RecordingStreamPair TryGetRecordingStreamPair(DateTime timestamp);

        /// <summary>
        /// Tries to get a recording stream pair that timely follows on from the previous one taking into account the anticipated stop time.
        /// </summary>
        /// <param name="timestamp">The playback start time.</param>
        /// <param name="stopTime">The anticipated stop time for playback.</param>
        RecordingStreamPair TryGetContinuedRecordingStreamPair(DateTime timestamp, DateTime stopTime);
    }
}
