// Stand-in for the maker's Axis.MediaStreaming library: EndOfStreamDescription, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Reason carried by an end-of-stream frame.</summary>
    public enum EndOfStreamDescription
    {
        Unknown = 0,
        Normal,
        Finished,
        EndTimeReached,
        RemoteStreamEnded,
        NoData,
        NotCompletedStream
    }
}
