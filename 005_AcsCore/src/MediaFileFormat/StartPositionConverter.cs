using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    ///     Converts <see cref="StartPosition" />.
    /// </summary>
    public static class StartPositionConverter
    {
        /// <summary>
        ///     Converts this instance to a printable text.
        /// </summary>
        /// <param name="startPosition">Instance to convert from.</param>
        /// <returns>Text corresponding to this instance.</returns>
        public static string ToText(this StartPosition startPosition)
        {
            switch (startPosition)
            {
                case StartPosition.BeforeOrAtStartTime:
                    return "Before or at start time.";
                case StartPosition.AfterStartTime:
                    return "After start time";
                default:
                    // Values outside the two named members, such as cast integers, throw instead
                    // of producing text.
                    throw new ArgumentException("Unknown enum value: " + startPosition, "startPosition");
            }
        }
    }
}
