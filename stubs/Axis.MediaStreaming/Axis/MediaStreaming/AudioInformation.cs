// Stand-in for the maker's Axis.MediaStreaming library: AudioInformation, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public class AudioInformation
    {
        public AudioInformation(AudioEncoding audioEncoding)
        {
            AudioEncoding = audioEncoding;
        }

        public AudioEncoding AudioEncoding { get; }
    }
}
