// Stand-in for the maker's Axis.MediaStreaming library: MediaInformation, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public class MediaInformation
    {
        public MediaInformation(VideoInformation video, AudioInformation audio)
        {
            Video = video;
            Audio = audio;
        }

        public VideoInformation Video { get; }

        public AudioInformation Audio { get; }
    }
}
