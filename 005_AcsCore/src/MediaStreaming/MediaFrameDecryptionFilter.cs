/*
 * Decrypts the payload of each media frame with AES and passes a rebuilt frame to one downstream
 * filter; frames of the MediaType major format pass through untouched. Start and Stop are
 * forwarded to the output, so Output must be assigned before either is called. Only
 * CryptographicException is wrapped in a MediaException; other failures propagate as thrown.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Security.Cryptography;

namespace AcsCore.MediaStreaming
{
    public class MediaFrameDecryptionFilter : IWriteFilter<MediaFrame>
    {
        private readonly IAesEncryptionService aesEncryptionService;
        private readonly EncryptionKey decryptionKey;
        private IWriteFilter<MediaFrame> output;
        private readonly ILog log = Log.Create();

        public MediaFrameDecryptionFilter(
            IAesEncryptionService aesEncryptionService,
            EncryptionKey decryptionKey)
        {
            log.Debug("Constructing");
            this.aesEncryptionService = aesEncryptionService;
            this.decryptionKey = decryptionKey;
        }

        public IWriteFilter<MediaFrame> Output
        {
            get => output;

            set
            {
                Parameter.RequiresNotNull(value);
                // Output is write-once; a second assignment fails this assertion.
                Asserter.Requires(output == null, "Output filter already set.");
                output = value;
            }
        }

        public void Start()
        {
            log.Debug("Start");
            // With no output assigned this dereferences null and throws NullReferenceException.
            output.Start();
        }

        public void Stop()
        {
            log.Debug("Stop");
            output.Stop();
        }

        public void Write(MediaFrame mediaItem)
        {
            Parameter.RequiresNotNull(mediaItem);
            // Checked before the MediaType shortcut, so even pass-through frames need an output.
            Asserter.Requires(output != null, "Output has not been set.");

            log.Trace(mediaItem);

            try
            {
                if (mediaItem.MajorFormat == MajorFormat.MediaType)
                {
                    // Do not decrypt mediaType frames
                    output.Write(mediaItem);
                    return;
                }

                byte[] encryptedData = mediaItem.GetData();
                // Decrypt gets the whole payload; no length prefix is stripped here.
                byte[] decryptedData = aesEncryptionService.Decrypt(encryptedData, decryptionKey);
                // Only the data is replaced; format, sync point, pre-roll, start time and
                // signature validity are copied from the incoming frame.
                output.Write(new MediaFrame(mediaItem.MajorFormat, mediaItem.IsSyncPoint, mediaItem.PreRoll, mediaItem.StartTime, decryptedData, mediaItem.DigitalSignatureValidity));
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new MediaException("Error while decrypting", ex);
            }
        }
    }
}
