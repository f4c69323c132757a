using System.Collections.ObjectModel;

namespace AcsCore.FrameProcessing
{
  #pragma warning disable CA1002

  /// <summary>
  /// Represents a masked area on the frame.
  /// </summary>
  public class MaskState
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MaskState"/> class.
    /// </summary>
    public MaskState()
    {
      // Starting with an empty collection means a new mask creates no key frames until some are
      // added.
      this.KeyFrameStates = new Collection<KeyFrameState>();
    }

    /// <summary>
    /// Gets or sets the Id of the mask.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the masking effect.
    /// </summary>
    public int MaskingEffect { get; set; }

    /// <summary>
    /// Keeps masking state until the client decides to remove it.
    /// </summary>
    public bool HasEndPoint { get; set; }

    /// <summary>
    /// Gets or sets the key frame states.
    /// </summary>
    public Collection<KeyFrameState> KeyFrameStates { get; set; }
  }

  #pragma warning restore CA1002
}
