using System;
using System.Runtime.InteropServices;
using AcsCore.FrameDecoding.DirectXMediaObject;
using AcsCore.FrameDecoding.DirectXMediaObject.Flags;
using AcsCore.FrameDecoding.Private;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.FrameDecoding
{
    /// <summary>
    /// Decodes video frames with a decoder media object (DMO) to raw frames. The decoder is a COM
    /// object from the machine's registered codecs; where none can be created this throws a
    /// MediaException.
    /// </summary>
    public class FrameDecoder : IDisposable
    {
        /// <summary>The Windows SDK's Microsoft H.264 video decoder (CLSID_CMSH264DecoderMFT), which is also a DMO.</summary>
        private static readonly Guid H264DecoderClassId = new Guid("62CE7E72-4C71-4D20-B15D-452831A87D9D");

        private readonly IMediaObject decoder;
        private readonly MediaBuffer outputBuffer;
        private bool isDisposed;

        public FrameDecoder(IAxisMediaTypeService axisMediaTypeService, AxisMediaType videoMediaType)
        {
            Parameter.RequiresNotNull(axisMediaTypeService);
            Parameter.RequiresNotNull(videoMediaType);

            var videoInformation = axisMediaTypeService.GetVideoInformation(videoMediaType);
            if (videoInformation.VideoEncoding != VideoEncoding.H264)
            {
                throw new MediaException("No decoder for video encoding {0}.", videoInformation.VideoEncoding);
            }

            try
            {
                var decoderType = Type.GetTypeFromCLSID(H264DecoderClassId, true);
                decoder = (IMediaObject)Activator.CreateInstance(decoderType);
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                throw new MediaException("Could not create video decoder.", e);
            }

            using (var inputType = new AmMediaType { majorType = VideoMajorType, subType = H264SubType })
            {
                Utility.ThrowExceptionForHResult(decoder.SetInputType(0, inputType, DmoSetTypeFlags.None), "Failed to set decoder input type");
            }

            var resolution = videoInformation.Resolution;
            outputBuffer = new MediaBuffer(resolution.Width * resolution.Height * 4);
        }

        private static Guid VideoMajorType => new Guid("73646976-0000-0010-8000-00AA00389B71");

        private static Guid H264SubType => new Guid("34363248-0000-0010-8000-00AA00389B71");

        /// <summary>Turns off deblocking where the decoder allows it, to save CPU during export.</summary>
        public void SetToLowCpuUsage()
        {
            if (decoder is IAxMpegDecoder2 settings)
            {
                settings.SetDeblock(0);
            }
        }

        /// <summary>Selects and returns the decoder output type with the given subtype.</summary>
        public AmMediaType GetMatchingOutputMediaType(Guid subType)
        {
            var mediaType = MediaObjectUtility.GetMatchingOutputMediaType(decoder, subType);
            Utility.ThrowExceptionForHResult(decoder.SetOutputType(0, mediaType, DmoSetTypeFlags.None), "Failed to set decoder output type");
            return mediaType;
        }

        /// <summary>Decodes one frame; the returned buffer is reused by the next call.</summary>
        public IMediaBuffer Decode(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame);
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            var data = mediaFrame.GetData();
            using (var inputBuffer = new MediaBuffer((uint)data.Length))
            {
                inputBuffer.SetData(data);
                MediaObjectUtility.ProcessDmoInput(decoder, inputBuffer, mediaFrame);
            }

            var buffers = new DmoOutputDataBuffer[1];
            buffers[0].buffer = outputBuffer;
            Utility.ThrowExceptionForHResult(decoder.ProcessOutput(DmoProcessOutputFlags.None, 1, buffers, out _), "Failed decoding frame");
            return outputBuffer;
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            outputBuffer?.Dispose();
            if (decoder != null && Marshal.IsComObject(decoder))
            {
                Marshal.ReleaseComObject(decoder);
            }
        }
    }
}
