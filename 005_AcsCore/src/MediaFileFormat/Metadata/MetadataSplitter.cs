using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata
{
   #pragma warning disable CA2000 // Leaks will occur if either media or metadata sink fails at construction or dispose.

   /// <summary>
   /// Defines a <see cref="MediaFrame"/> write sink which redirects metadata frames to a metadata sink and
   /// Video, Audio, and any other frame type to a media sink.
   /// </summary>
   public class MetadataSplitter : IFlushableMediaFrameWriteFilter
   {
      /// <summary>
      /// A MediaFrame write filter of type <see cref="MajorFormat.VideoEncoding"/>, <see cref="MajorFormat.Video"/>, <see cref="MajorFormat.Audio"/> and
      /// <see cref="MajorFormat.AmMediaType"/> should use this sink.
      /// </summary>
      private readonly IFlushableMediaFrameWriteFilter mediaSink;

      /// <summary>
      /// A MediaFrame write filter of type <see cref="MajorFormat.Metadata"/> should use this sink.
      /// </summary>
      private readonly IFlushableMediaFrameWriteFilter metadataSink;

      /// <summary>
      /// Initializes a new instance of the <see cref="MetadataSplitter"/> class.
      /// </summary>
      /// <param name="mediaSink">The actual media frame sink.</param>
      /// <param name="metadataSink">The actual metadata frame sink.</param>
      public MetadataSplitter(IFlushableMediaFrameWriteFilter mediaSink, IFlushableMediaFrameWriteFilter metadataSink)
      {
         this.mediaSink = mediaSink;
         this.metadataSink = metadataSink;
      }

      /// <inheritdoc />
      public void Write(MediaFrame mediaItem)
      {
         // Routing is by major format alone; the frame is passed on unchanged, so each sink sees
         // the same instance.
         switch (mediaItem.MajorFormat)
         {
            case MajorFormat.Metadata:
               metadataSink.Write(mediaItem);
               break;

            case MajorFormat.VideoEncoding:
            case MajorFormat.Video:
            case MajorFormat.Audio:
            case MajorFormat.AmMediaType:
               mediaSink.Write(mediaItem);
               break;

            // Formats not listed above, such as Data, reach both sinks, so each sink must accept
            // frames it does not expect.
            default:
               // Write to both sinks by default.
               mediaSink.Write(mediaItem);
               metadataSink.Write(mediaItem);
               break;
         }
      }

      /// <summary>
      /// Media is flushed before metadata; if the media flush throws, the metadata sink is not
      /// flushed.
      /// </summary>
      public void Flush()
      {
         mediaSink.Flush();
         metadataSink.Flush();
      }

      /// <inheritdoc />
      public void Start()
      {
         Log.Debug("Start");
         // Start and stop run in the same order on both sinks; an exception from the media sink
         // leaves the metadata sink untouched.
         mediaSink.Start();
         metadataSink.Start();
      }

      /// <inheritdoc />
      public void Stop()
      {
         Log.Debug("Stop");
         mediaSink.Stop();
         metadataSink.Stop();
      }
   }

   #pragma warning restore CA2000
}
