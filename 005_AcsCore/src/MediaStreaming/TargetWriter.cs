namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Delegate that's used to write from a buffer.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="count">The count.</param>
    public delegate void TargetWriter(byte[] buffer, int offset, int count);
}
