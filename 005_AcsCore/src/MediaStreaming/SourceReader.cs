namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Delegate that is used in the trick mode related data readers.
    /// </summary>
    /// <param name="buffer">The buffer to read to.</param>
    /// <param name="offset">The offset.</param>
    /// <param name="count">The number of bytes to read.</param>
    /// <returns>The number of bytes that were read.</returns>
    public delegate int SourceReader(byte[] buffer, int offset, int count);
}
