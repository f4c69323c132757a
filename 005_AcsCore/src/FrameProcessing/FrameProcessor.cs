using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;
using AcsCore.AsfExport;
using AcsCore.FrameDecoding.DirectXMediaObject;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CA.Core.Text;
using JetBrains.Annotations;
using AcsCore.FrameDecoding;
using AxisImageProcessorLib;
using Flags = AcsCore.FrameDecoding.DirectXMediaObject.Flags;


namespace AcsCore.FrameProcessing
{
   #pragma warning disable CA1063

  /// <summary>
  /// Processes high-resolution images for image redaction purposes.
  /// </summary>
  /// <seealso cref="System.IDisposable"/>
  public class FrameProcessor : IDisposable
  {
    private readonly IMediaObject axisImageProcessor;
    private readonly ILog log = Axis.Core.Logging.Log.Create();
    private bool isDisposed;
    private MediaBuffer outputBuffer;

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameProcessor"/> class.
    /// </summary>
    /// <param name="inputMediaType">Type of the input media.</param>
    /// <param name="resolution">The resolution.</param>
    /// <param name="frameProcessingConfiguration">Frame processing configuration.</param>
    /// <exception cref="Axis.Core.Contracts.InvariantFailedException">The data cannot be read.</exception>
    /// <exception cref="Axis.MediaStreaming.MediaFileFormat.UnsupportedMediaTypeException">Failed to set image processor input type</exception>
    /// <exception cref="Axis.MediaStreaming.MediaFileFormat.UnsupportedMediaTypeException">Failed to allocate output buffer</exception>
    public FrameProcessor(AmMediaType inputMediaType, Resolution resolution, FrameProcessingConfiguration frameProcessingConfiguration)
    {
      Parameter.RequiresNotNull(inputMediaType);

      #pragma warning disable CA1806
      #pragma warning disable CA2000

      // The processor is created from its COM class id; the same object is then used through its
      // redaction and media object interfaces.
      var processor = (ImageProcessor)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("B3654094-C6C2-4506-BA5F-7CBB98148244")));
      // Redaction must be initialized with the frame size before the media types are set.
      processor.InitializeRedacting((int)resolution.Width, (int)resolution.Height);
      var redactionBuilder = processor as IRedactionController;
      axisImageProcessor = processor as IMediaObject;
      Utility.ThrowExceptionForHResult(axisImageProcessor.SetInputType(0, inputMediaType, Flags.DmoSetTypeFlags.None), "Failed to set image processor input type");

      // The output is fixed to RGB32; the matching type is disposed once it has been set on the
      // processor.
      using (var outputMediaType = MediaObjectUtility.GetMatchingOutputMediaType(axisImageProcessor, MediaSubtypes.Rgb32))
      {
        Utility.ThrowExceptionForHResult(axisImageProcessor.SetOutputType(0, outputMediaType, Flags.DmoSetTypeFlags.None), "Failed to set image processor output type");
      }

      // The output buffer must be allocated after both media types are set, because the size
      // reported depends on them.
      InitializeOutputBuffer();
      redactionBuilder.BackgroundMaskEffect = frameProcessingConfiguration.BackgroundMaskingEffect;

      foreach (var maskState in frameProcessingConfiguration.MaskStates)
      {
        // Each mask gets an id from the processor; key frames are added against that id, not
        // MaskState.Id.
        var maskId = redactionBuilder.CreateMask(maskState.MaskingEffect);

        // Time to live 1 is the default from API, meaning that the mask will expire one frame after adding it.
        // Therefore keep it alive by removing its endpoint.
        redactionBuilder.SetMaskHasEndPoint(maskId, maskState.HasEndPoint ? 1 : 0);

        foreach (var keyFrame in maskState.KeyFrameStates)
        {
          // Key frame times are passed as DateTime ticks and coordinates are narrowed to float.
          redactionBuilder.AddOrReplaceKeyFrame(maskId, keyFrame.TimeStamp.Ticks, (float)keyFrame.PositionX, (float)keyFrame.PositionY, (float)keyFrame.SizeX, (float)keyFrame.SizeY);
        }
      }
    }
    
    /// <summary>
    /// Processes the specified media frame.
    /// </summary>
    /// <param name="mediaFrame">The media frame.</param>
    /// <param name="inputBuffer">The input buffer read from file.</param>
    /// <returns>Frame extracted from <see cref="MediaFrameDecoder"/> or null if there is no data to be extracted.</returns>
    /// <exception cref="Axis.Core.Contracts.InvariantFailedException">Fails when the parameter mediaFrame is null</exception>
    /// <exception cref="Axis.MediaStreaming.MediaEncoding.MediaEncodingException"></exception>
    public IMediaBuffer Process([NotNull] MediaFrame mediaFrame, IMediaBuffer inputBuffer)
    {
      Parameter.RequiresNotNull(mediaFrame, nameof(mediaFrame));
      this.ThrowIfDisposed();

      // Input must be handed to the processor before output is requested.
      MediaObjectUtility.ProcessDmoInput(axisImageProcessor, inputBuffer, mediaFrame);

      var bufferStructs = new DmoOutputDataBuffer[1];
      // The same output buffer is reused for every frame, so the returned buffer is overwritten by
      // the next call.
      bufferStructs[0].buffer = outputBuffer;
      Utility.ThrowExceptionForHResult(axisImageProcessor.ProcessOutput(Flags.DmoProcessOutputFlags.None, 1, bufferStructs, out _), "Failed processing output");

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
      // The flag makes repeated Dispose calls do nothing after the first.
      if (!isDisposed)
      {
        if (disposing)
        {
          // Free other managed objects that implement
          // IDisposable only
          DisposeManagedResources();
        }

        // Release unmanaged resources. If disposing is
        // false, only the following code is executed.
        DisposeUnmanagedResources();

        isDisposed = true;
      }
    }

    #endregion IDisposable Pattern

    private void InitializeOutputBuffer()
    {
      // http://msdn.microsoft.com/en-us/library/windows/desktop/dd375505(v=vs.85).aspx
      // Set output type on media object before calling GetOutputSizeInfo to get correct buffer size
      Utility.ThrowExceptionForHResult(axisImageProcessor.GetOutputSizeInfo(0, out var minimumBufferSize, out var _), "Failed to allocate output buffer");
      log.Debug($"Minimum output buffer size: {DataSizeToString.GetByteSizeText(minimumBufferSize)}");
      outputBuffer = new MediaBuffer(minimumBufferSize);
    }

    private void DisposeManagedResources()
    {
      if (outputBuffer != null)
      {
        outputBuffer.Dispose();
        outputBuffer = null;
      }
    }

    private void DisposeUnmanagedResources()
    {
      // The COM object is released even when called with disposing false.
      Marshal.ReleaseComObject(axisImageProcessor);
    }

    private void ThrowIfDisposed()
    {
      if (isDisposed)
      {
        throw new ObjectDisposedException(this.GetType().FullName);
      }
    }

    private static AmMediaType ConvertToAmMediaType(IReadOnlyList<byte> videoMediaTypeData)
    {
      var mediaType = new AmMediaType();

      // Layout: major type, subtype (16 bytes each), two int flags, sample size, format type guid,
      // format size, then the format block.
      using (var reader = new BinaryReader(new MemoryStream(videoMediaTypeData.ToArray())))
      {
        mediaType.majorType = new Guid(reader.ReadBytes(16));
        mediaType.subType = new Guid(reader.ReadBytes(16));
        mediaType.fixedSizeSamples = reader.ReadInt32() > 0;
        mediaType.temporalCompression = reader.ReadInt32() > 0;
        mediaType.sampleSize = reader.ReadInt32();
        mediaType.formatType = new Guid(reader.ReadBytes(16));
        mediaType.unknownPointer = IntPtr.Zero;
        mediaType.formatSize = reader.ReadInt32();
        if (mediaType.formatSize > 0)
        {
          // The format block goes in CoTaskMem memory, which the caller must free along with the
          // media type.
          mediaType.formatPointer = Marshal.AllocCoTaskMem(mediaType.formatSize);
          Marshal.Copy(reader.ReadBytes(mediaType.formatSize), 0, mediaType.formatPointer, mediaType.formatSize);
        }
      }

      return mediaType;
    }
  }
}
