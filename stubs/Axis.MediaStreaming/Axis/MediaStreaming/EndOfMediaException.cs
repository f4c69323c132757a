// Stand-in for the maker's Axis.MediaStreaming library: EndOfMediaException, written from AcsCore's callers.
using System;

namespace Axis.MediaStreaming
{
    [Serializable]
    public class EndOfMediaException : MediaException
    {
        public EndOfMediaException(string message)
            : base(message)
        {
        }
    }
}
