using System.IO;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    ///     Container class to hold a media and index stream.
    /// </summary>
    public class RecordingStreamPair
    {
        private readonly Stream mediaStream;
        private readonly Stream indexStream;

        /// <summary>
        ///     Initializes media and index streams.
        /// </summary>
        /// <param name="mediaStream">Stream to hold media data.</param>
        /// <param name="indexStream">Stream to hold index data.</param>
        public RecordingStreamPair(Stream mediaStream, Stream indexStream)
        {
            // Both streams are stored as given, with no null check, and this class never closes
            // them.
            this.mediaStream = mediaStream;
            this.indexStream = indexStream;
        }

        /// <summary>
        ///     Returns a stream where media data can be stored.
        /// </summary>
        public Stream MediaStream
        {
            get
            {
                return mediaStream;
            }
        }

        /// <summary>
        ///     Returns a stream where index data can be stored.
        /// </summary>
        public Stream IndexStream
        {
            get
            {
                return indexStream;
            }
        }
    }
}
