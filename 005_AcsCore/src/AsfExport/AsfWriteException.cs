using System;

using Axis.MediaStreaming;

namespace AcsCore.AsfExport
{
    /// <summary>
    /// The exception that is thrown when the ASF writer fails.
    /// </summary>
    [Serializable]
    public class AsfWriteException : MediaException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsfWriteException" /> class with a specified
        /// error message.
        /// </summary>
        /// <param name="message">
        /// The message that explains the reason for the exception.
        /// </param>
        public AsfWriteException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsfWriteException" /> class with a specified
        /// error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="errorMessage">
        /// The message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the <paramref name="innerException"/>
        /// parameter is not a null reference, the current exception is raised in a catch block that handles the
        /// inner exception.
        /// </param>
        public AsfWriteException(string errorMessage, Exception innerException)
            : base(errorMessage, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsfWriteException"/> class
        /// with a specified error message.
        /// </summary>
        /// <param name="format">The message that describes the error.</param>
        /// <param name="args">The arguments.</param>
        public AsfWriteException(string format, params object[] args)
            : base(format, args)
        {
        }
    }
}
