using System;

namespace DatabaseMaintenance.Exceptions
{
    /// <summary>
    /// Exception for connection issues.
    /// </summary>
    public class DatabaseConnectException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseConnectException"/>.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public DatabaseConnectException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
