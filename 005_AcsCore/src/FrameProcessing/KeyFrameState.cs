using System;

namespace AcsCore.FrameProcessing
{
  /// <summary>
  /// Represents a key frame in a mask.
  /// </summary>
  public class KeyFrameState
  {
    /// <summary>
    /// Gets or sets the time stamp.
    /// </summary>
    public DateTime TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the position x.
    /// </summary>
    public double PositionX { get; set; }

    /// <summary>
    /// Gets or sets the position y.
    /// </summary>
    public double PositionY { get; set; }

    /// <summary>
    /// Gets or sets the size x.
    /// </summary>
    public double SizeX { get; set; }

    /// <summary>
    /// Gets or sets the size y.
    /// </summary>
    public double SizeY { get; set; }
  }
}
