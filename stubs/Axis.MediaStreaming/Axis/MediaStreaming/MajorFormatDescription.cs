// Stand-in for the maker's Axis.MediaStreaming library: MajorFormatDescription, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public static class MajorFormatDescription
    {
        public static string GetDescription(this MajorFormat majorFormat)
        {
            return majorFormat.ToString();
        }
    }
}
