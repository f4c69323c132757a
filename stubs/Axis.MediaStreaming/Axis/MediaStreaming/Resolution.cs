// Stand-in for the maker's Axis.MediaStreaming library: Resolution, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public class Resolution
    {
        public Resolution(uint width, uint height)
        {
            Width = width;
            Height = height;
        }

        public uint Width { get; }

        public uint Height { get; }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
