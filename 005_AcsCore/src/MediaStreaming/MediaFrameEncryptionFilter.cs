using System.IO;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Security.Cryptography;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Encrypts MediaFrames, format frames are excluded.
    /// </summary>
    public class MediaFrameEncryptionFilter : IWriteFilter<MediaFrame>
    {
        private readonly IAesEncryptionService aesEncryptionService;
        private readonly EncryptionKey encryptionKey;
        private readonly ILog log = Log.Create();
        private IWriteFilter<MediaFrame> output;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameEncryptionFilter"/> class.
        /// </summary>
        /// <param name="aesEncryptionService">
        /// AES encryption service.
        /// </param>
        /// <param name="encryptionKey">
        /// Encryption key.
        /// </param>
        public MediaFrameEncryptionFilter(
            IAesEncryptionService aesEncryptionService,
            EncryptionKey encryptionKey)
        {
            log.Debug("Constructing");
            this.aesEncryptionService = aesEncryptionService;
            this.encryptionKey = encryptionKey;
        }

        /// <summary>
        /// Gets or sets the output filter.
        /// </summary>
        public IWriteFilter<MediaFrame> Output
        {
            get
            {
                return output;
            }

            set
            {
                Parameter.RequiresNotNull(value, "Output");
                // The output can be set only once; a second assignment fails the assertion.
                Asserter.Requires(output == null, "Output filter already set.");

                output = value;
            }
        }

        /// <summary>
        /// Start output filter.
        /// </summary>
        public void Start()
        {
            log.Debug("Start");

            // Start and Stop forward to the output and throw if Output was never set.
            output.Start();
        }

        /// <summary>
        /// Stop output filter.
        /// </summary>
        public void Stop()
        {
            log.Debug("Stop");

            output.Stop();
        }

        /// <summary>
        /// Writes a media frame, encrypted unless it is a format frame or no key is set.
        /// </summary>
        /// <param name="mediaItem">
        /// The media item.
        /// </param>
        public void Write(MediaFrame mediaItem)
        {
            Parameter.RequiresNotNull(mediaItem, "Write");
            Asserter.Requires(output != null, "Output has not been set.");
            
            log.Trace(mediaItem);

            // With no key the filter is a pass-through, so every frame is forwarded unchanged.
            if (encryptionKey == null)
            {
                output.Write(mediaItem);
                return;
            }

            // Format frames stay in clear text so downstream consumers can still read the stream
            // description.
            if (mediaItem.MajorFormat == MajorFormat.Format)
            {
                output.Write(mediaItem);
                return;
            }

            var plainMediaData = new MemoryStream();

            // The span may arrive in several chunks; all chunks are collected and the whole
            // payload is encrypted at once.
            mediaItem.Data.ToByteArraySpan()
                .WriteTo((data, index, length) =>
                {
                    plainMediaData.Write(
                        data as byte[] ?? data.ToArray(),
                        (int)index,
                        (int)length);
                });

            var encryptedMediaData = aesEncryptionService.Encrypt(
                plainMediaData.ToArray(),
                0,
                (int)plainMediaData.Length,
                encryptionKey);

            // A new frame is built instead of changing the original, keeping format, sync point,
            // preroll and start time but carrying the encrypted bytes.
            output.Write(new MediaFrame(
                    mediaItem.MajorFormat,
                    mediaItem.IsSyncPoint,
                    mediaItem.PreRoll,
                    mediaItem.StartTime,
                    encryptedMediaData));
        }
    }
}
