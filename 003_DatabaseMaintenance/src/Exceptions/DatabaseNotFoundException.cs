using System;

namespace DatabaseMaintenance.Exceptions
{
    /// <summary>
    /// Exception for a database that cannot be found.
    /// </summary>
    public class DatabaseNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseNotFoundException"/>.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public DatabaseNotFoundException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
