// Stand-in for the maker's Axis.MediaStreaming library: ApplicationDataFormatConverter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public static class ApplicationDataFormatConverter
    {
        public static string ToText(ApplicationDataFormat format)
        {
            return format.ToString();
        }
    }
}
