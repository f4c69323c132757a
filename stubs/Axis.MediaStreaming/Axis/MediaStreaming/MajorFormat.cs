// Stand-in for the maker's Axis.MediaStreaming library: MajorFormat, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Kind of a media frame. The value is written into media and index files, so names
    /// the callers use for one kind share one value.</summary>
    public enum MajorFormat
    {
        Undefined = 0,
        MediaType = 1,
        AmMediaType = MediaType,
        Format = MediaType,
        CompositeVideo = MediaType,
        Video = 2,
        Audio = 3,
        Metadata = 4,
        MetaData = Metadata,
        Data = 5,
        VideoEncoding = 6,
        Info = 7,
        Information = Info,
        Media = 8,
        Consumer = 9,
        Text = 10,
        UserData = 11,
        CompositeMetaData = 12,
        Discontinuity = 13,
        EndOfStream = 14
    }
}
