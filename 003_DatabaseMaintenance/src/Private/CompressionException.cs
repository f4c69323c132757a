using System;

namespace DatabaseMaintenance.Private
{
	/// <summary>
	/// CompressionException is thrown when compression is failed.
	/// </summary>
	internal class CompressionException : Exception
	{
		/// <summary>
		/// Carries a MaintenanceResult so the catcher can report a specific outcome for the failed
		/// compression.
		/// </summary>
		public CompressionException(MaintenanceResult maintenanceResult, string message, Exception innerException = null)
			:base(message, innerException)
		{
			this.MaintenanceResult = maintenanceResult;
		}

		public MaintenanceResult MaintenanceResult { get; }
	}
}
