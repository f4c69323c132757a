using Axis.MediaStreaming;
using AcsCore.MediaFileFormat;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Defines members of a class that provides DataSpans of unknown size. 
    /// </summary>
    public interface IUnsizedDataSpanReadFilter : IBaseFilter
    {
        /// <summary>
        /// Reads the next data span from the mediastream.        
        /// </summary>
        /// <returns>A data span containing media data.</returns>
        DataSpan Read();
    }
}
