using System;
using System.IO;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines the properties and methods of a class that provides the streams
    /// that recorded data is written to.
    /// </summary>
    public interface IRecordingStreamProvider
    {
        /// <summary>
        /// Raised when renewal of the streams is requested.
        /// </summary>
        event EventHandler<EventArgs> RenewalRequested;

        /// <summary>
        /// Gets the id of the current file writer.
        /// </summary>
        FileWriterId CurrentFileWriterId { get; }

        /// <summary>
        /// Provides the stream to write media data to.
        /// </summary>
        Stream ProvideMediaStream();

        /// <summary>
        /// Provides the stream to write index data to.
        /// </summary>
        Stream ProvideIndexStream();

        /// <summary>
        /// Provides the stream to write metadata to.
        /// </summary>
        Stream ProvideMetadataStream();

        /// <summary>
        /// Requests renewal of the streams.
        /// </summary>
        void RequestRenewal();

        /// <summary>
        /// Resets the provided streams.
        /// </summary>
        void ResetStreams();
    }
}
