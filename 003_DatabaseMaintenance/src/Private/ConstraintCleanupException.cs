using System;

namespace DatabaseMaintenance.Private
{
	/// <summary>
	/// ConstraintCleanupException is thrown when failed cleanup of data referenced by constraints.
	/// </summary>
	internal class ConstraintCleanupException : Exception
	{
		/// <summary>
		/// The inner exception is optional and defaults to null.
		/// </summary>
		public ConstraintCleanupException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
