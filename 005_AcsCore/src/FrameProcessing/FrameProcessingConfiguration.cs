using System.Collections.ObjectModel;

namespace AcsCore.FrameProcessing
{
    /// <summary>
    /// What FrameProcessor burns into exported frames: the background masking effect and the masks.
    /// </summary>
    public class FrameProcessingConfiguration
    {
        public FrameProcessingConfiguration()
        {
            MaskStates = new Collection<MaskState>();
        }

        public int BackgroundMaskingEffect { get; set; }

        public Collection<MaskState> MaskStates { get; set; }
    }
}
