// Stand-in for the maker's AxisImageProcessorLib COM type library: ImageProcessor, written from AcsCore's callers (FrameProcessor).

namespace AxisImageProcessorLib
{
    /// <summary>The image processor object's interface. The COM class is created from its CLSID by
    /// the caller; no such class exists on this machine, so only the interface stands here.</summary>
    public interface ImageProcessor : IRedactionController
    {
        void InitializeRedacting(int width, int height);
    }
}
