using System;
using System.Runtime.Serialization;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    ///     The exception that occurs when a version of a MediaFileFormat is not supported.
    /// </summary>
    [Serializable]
    public class UnsupportedVersionException : MediaException
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="UnsupportedVersionException" />
        /// </summary>
        public UnsupportedVersionException()
        {
        }

        /// <summary>
        ///     Constructs a new <see cref="UnsupportedVersionException" /> with custom parameters to <paramref name="message" />.
        /// </summary>
        /// <param name="message">Message used in stead of default message</param>
        public UnsupportedVersionException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Constructs a new <see cref="UnsupportedVersionException" /> with
        ///     custom parameters to <paramref name="message" />.
        /// </summary>
        /// <param name="message">Message used in stead of default message</param>
        /// <param name="inner">The inner exception</param>
        public UnsupportedVersionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Constructs a new <see cref="UnsupportedVersionException" /> with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that contains serialized data.</param>
        /// <param name="context">
        ///     The <see cref="StreamingContext" /> that contains contextual information about the source
        ///     or destination.
        /// </param>
        protected UnsupportedVersionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
