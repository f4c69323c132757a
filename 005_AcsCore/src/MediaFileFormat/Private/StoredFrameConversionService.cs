using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Private
{
   internal class StoredFrameConversionService : IStoredFrameConversionService
   {
      private const int AacHbrAuHeaderLength = 4;
      private readonly IAxisMediaTypeService axisMediaTypeService;

      public StoredFrameConversionService(IAxisMediaTypeService axisMediaTypeService)
      {
         this.axisMediaTypeService = axisMediaTypeService;
      }

      /// <inheritdoc />
      public MediaFrame GetRepairedMediaTypeFrame(IReadOnlyList<byte> data)
      {
         // Make sure we repair as few frames as possible and that we only repair frames with no data.
         var allDataTypes = axisMediaTypeService.GetMediaTypes(data);
         var videoDataTypes = allDataTypes.Where(t => t.MajorFormat == MajorFormat.Video).ToArray();
         var repairedVideoDataTypes = videoDataTypes.Select(t => axisMediaTypeService.GetVideoTypeWithRepairedSequenceHeader(t));
         var otherDataTypes = allDataTypes.Except(videoDataTypes);

         // The repaired video types come first, followed by the other types, so the original order
         // may change.
         var repairedFrames = repairedVideoDataTypes.Concat(otherDataTypes).ToArray();
         return axisMediaTypeService.CreateMediaTypeFrame(repairedFrames);
      }

      /// <inheritdoc />
      public byte[] GetFrameDataWithoutAacHbrAuHeaderBytes(IReadOnlyList<byte> frameData)
      {
         // https://tools.ietf.org/html/rfc3640 4.1.2.1. SDP "config" Attribute
         //
         // SDP attribute parameter config (paragraph 2.4.) must signal the payload structure. This payload structure header must be stripped from any audio read from file format versions <= 2.

         // An HBR mode header is 32 bits. First the 16 bits where you say how big AU are in bits on the pipe, and then
         // another 16 bits just saying "how big is the AU in bits as a data structure?". Those last 16 bits are zero in our
         // case, hence we can simply ignore the whole header.
         var data = new byte[frameData.Count - AacHbrAuHeaderLength];
         Array.Copy(frameData.ToArray(), AacHbrAuHeaderLength, data, 0, data.Length);
         return data;
      }
   }
}
