/*
 * Carries the id of the file writer in use when a metadata file received its first frame, for
 * MetadataFileWriter.FileWritingStarted.
 */
using System;
using Axis.Core.Contracts;

namespace AcsCore.MediaFileFormat.Metadata
{
    public class MetadataFileWritingStartedEventArgs : EventArgs
    {
        public MetadataFileWritingStartedEventArgs(FileWriterId fileWriterId)
        {
            FileWriterId = fileWriterId;
        }

        public FileWriterId FileWriterId { get; private set; }
    }
}
