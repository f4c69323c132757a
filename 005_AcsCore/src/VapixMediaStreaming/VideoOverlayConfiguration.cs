/*
 * Holds four optional overlay switches for a video stream; each set value becomes a 1 or 0 URL
 * parameter, and each null one is left out of the URL.
 */
namespace AcsCore.VapixMediaStreaming
{
    public class VideoOverlayConfiguration
    {
        public VideoOverlayConfiguration(
            bool? showClock = null,
            bool? showDate = null,
            bool? showText = null,
            bool? showImage = null)
        {
            ShowClock = showClock;
            ShowDate = showDate;
            ShowText = showText;
            ShowImage = showImage;
        }

        public bool? ShowClock
        {
            get;
            private set;
        }

        public bool? ShowDate
        {
            get;
            private set;
        }

        public bool? ShowText
        {
            get;
            private set;
        }

        public bool? ShowImage
        {
            get;
            private set;
        }
    }
}
