/*
 * Event arguments that carry one FileWriterId, set at construction and exposed read-only.
 */
using System;

namespace AcsCore.MediaFileFormat
{
	public class FileClosedEventArgs : EventArgs
	{
		private readonly FileWriterId fileWriterId;

		public FileClosedEventArgs(FileWriterId fileWriterId)
		{
			this.fileWriterId = fileWriterId;
		}

		public FileWriterId FileWriterId
		{
			get { return fileWriterId; }
		}
	}
}
