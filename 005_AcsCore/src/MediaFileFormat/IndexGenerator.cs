using System.IO;
using Axis.MediaStreaming;
using Axis.Core.Logging;

namespace AcsCore.MediaFileFormat
{
    public class IndexGenerator
    {
        private readonly IMediaFileFormatHandler mediaFileFormatHandler;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="mediaFileFormatHandler">Media file format handler.</param>
        public IndexGenerator(IMediaFileFormatHandler mediaFileFormatHandler)
        {
            this.mediaFileFormatHandler = mediaFileFormatHandler;
        }

        /// <summary>
        /// Creates an index from a media source.
        /// </summary>
        /// <param name="indexWriter">
        /// Output index stream. May contain existing index. The new index is appended.
        /// </param>
        /// <param name="mediaReader">
        /// Reader from media source to index.
        /// Start position must be set to the first byte in the media format stream.
        /// </param>
        public void CreateIndex(BinaryWriter indexWriter, BinaryReader mediaReader)
        {
            // Any exception from StartSection, or from the construction of either object, leaves
            // this method without closing a section.
            IIndexFormatWriter indexFormatWriter = new IndexFormatWriter(indexWriter);
            MediaFormatReader mediaFormatReader = new MediaFormatReader(mediaFileFormatHandler, mediaReader);

            // All media seen by this generator is stored in one new section.
            // Reading the section is then not constrained to any persistency.
            indexFormatWriter.StartSection();

            StoredMediaFrame mediaFrame;
            while (true)
            {
                // Taken before GetFrame so the index entry points at the start of the frame in the
                // media stream.
                long indexPosition = mediaFormatReader.Position;

                // Get next frame from media source.
                try
                {
                    mediaFrame = mediaFormatReader.GetFrame();
                }
                catch (MediaException e)
                {
                    // MediaFormatReader is exhausted or paused.
                    Log.Warn("Could not read complete frame: {0}", e);
                    // A partial or missing frame ends indexing; frames read so far stay in the
                    // section.
                    break;
                }

                // Build index entry from frame.
                var indexFrame = new IndexFrameHeader
                {
                    Time = mediaFrame.Time,
                    MajorFormat = mediaFrame.MajorFormat,
                    IsSyncPoint = mediaFrame.IsSyncPoint,
                    MediaSize = (uint)mediaFrame.Data.Length,
                    Index = indexPosition
                };

                try
                {
                    indexFormatWriter.AddFrame(indexFrame);
                }
                catch (MediaException e)
                {
                    // Something wrong with index.
                    Log.Warn("Could not write index frame: {0}", e);
                    break;
                }
            }

            // Runs after either break so the section is always closed, clearing its dirty flag and
            // linking it.
            indexFormatWriter.CloseSection();
        }
    }
}
