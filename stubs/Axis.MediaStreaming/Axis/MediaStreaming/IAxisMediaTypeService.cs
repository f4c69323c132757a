// Stand-in for the maker's Axis.MediaStreaming library: IAxisMediaTypeService, written from AcsCore's callers.
using System.Collections.Generic;

namespace Axis.MediaStreaming
{
    public interface IAxisMediaTypeService
    {
        IReadOnlyList<AxisMediaType> GetMediaTypes(MediaFrame mediaTypeFrame);

        IReadOnlyList<AxisMediaType> GetMediaTypes(IReadOnlyList<byte> data);

        MediaFrame CreateMediaTypeFrame(params AxisMediaType[] mediaTypes);

        AxisMediaType TryGetVideoType(IReadOnlyList<AxisMediaType> mediaTypes);

        VideoInformation TryGetVideoInformation(IReadOnlyList<AxisMediaType> mediaTypes);

        AudioInformation TryGetAudioInformation(IReadOnlyList<AxisMediaType> mediaTypes);

        VideoInformation GetVideoInformation(AxisMediaType mediaType);

        MediaInformation GetMediaInformation(MediaFrame mediaTypeFrame);

        AxisMediaType GetVideoTypeWithRepairedSequenceHeader(AxisMediaType videoType);

        AxisMediaType CreateMjpegVideoType(Resolution resolution, VideoTransformationMatrix transformationMatrix, double? frameRate);
    }
}
