using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Provides HTTP content to the HttpClient.
    /// </summary>
    public class PushStreamContent : HttpContent
    {
        private readonly Func<Stream, Task> serializeToStreamAsync;

        /// <summary>
        /// Initializes a new instance of the <see cref="PushStreamContent"/> class.
        /// </summary>
        /// <param name="serializeToStreamAsync">
        /// Stream serialization method.
        /// </param>
        public PushStreamContent(Func<Stream, Task> serializeToStreamAsync)
        {
            this.serializeToStreamAsync = serializeToStreamAsync;
        }

        /// <summary>
        /// Extended serialization method.
        /// </summary>
        /// <param name="stream">
        /// Target write stream.
        /// </param>
        /// <param name="context">
        /// Transport context.
        /// </param>
        /// <returns>
        /// Operation task.
        /// </returns>
        protected override async Task SerializeToStreamAsync(
            Stream stream,
            TransportContext context)
        {
            Log.Debug("Begin serialize to stream");
            
            try
            {
                // The delegate writes straight into the transport stream, so the body is produced
                // while the response is being sent.
                await serializeToStreamAsync(stream);
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Stream task canceled");
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Debug(ex);
                // Other non-fatal errors are logged and rethrown so HttpClient sees the failure.
                throw;
            }
            finally
            {
                Log.Debug("Ended serialize to stream");
            }
        }

        /// <summary>
        /// Method for returning length of content.
        /// </summary>
        /// <param name="length">
        /// Length of content.
        /// </param>
        /// <returns>
        /// False since response is streamed.
        /// </returns>
        protected override bool TryComputeLength(out long length)
        {
            // Returning false with -1 tells HttpClient the length is unknown, so the content is
            // sent without a fixed Content-Length.
            length = -1;
            return false;
        }
    }
}
