using System;
using Axis.Core.Contracts;
using Axis.MediaStreaming;
using AcsCore.FrameDecoding;
using AcsCore.FrameDecoding.DirectXMediaObject;

namespace AcsCore.FrameEncoding
{
   #pragma warning disable CA1063

  /// <summary>
  /// Encodes high-resolution images to create image redactions
  /// </summary>
  /// <seealso cref="IDisposable" />
  public class FrameEncoder : IDisposable
  {
    private bool isDisposed;
    private MediaBuffer outputBuffer;

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameEncoder"/> class.
    /// </summary>
    public FrameEncoder()
    {
    }

    /// <summary>
    /// Encodes the specified media frame.
    /// </summary>
    /// <param name="mediaFrame">The media frame.</param>
    /// <exception cref="Axis.Core.Contracts.InvariantFailedException">Fails when the parameter mediaFrame is null</exception>
    public IMediaBuffer Encode(MediaFrame mediaFrame)
    {
      Parameter.RequiresNotNull(mediaFrame, nameof(mediaFrame));
      this.ThrowIfDisposed();

      var outputData = new DmoOutputDataBuffer[1];
      outputData[0].buffer = outputBuffer;

      return outputBuffer;
    }

    #region IDisposable Pattern

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged
    /// resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      // Repeated calls do nothing; the output buffer is released only when disposing is true.
      if (!isDisposed)
      {
        if (disposing)
        {
          // Free other managed objects that implement
          // IDisposable only
          this.DisposeManagedResources();
        }

        // Release unmanaged resources. If disposing is
        // false, only the following code is executed.
        DisposeUnmanagedResources();

        isDisposed = true;
      }
    }

    #endregion IDisposable Pattern

    private void DisposeManagedResources()
    {
      if (outputBuffer != null)
      {
        outputBuffer.Dispose();
        outputBuffer = null;
      }
    }

    /// <summary>
    /// This class holds no unmanaged resources, so there is nothing to release.
    /// </summary>
    private void DisposeUnmanagedResources()
    {
    }

    /// <summary>
    /// Called at the start of public methods so any use after Dispose throws
    /// ObjectDisposedException.
    /// </summary>
    private void ThrowIfDisposed()
    {
      if (isDisposed)
      {
        throw new ObjectDisposedException(this.GetType().FullName);
      }
    }
  }
}
