/*
 * Builds the HTTP or HTTPS URL for an Axis M-JPEG stream from the camera settings and a video
 * configuration. The encoding is checked first. Query parameters are then collected into
 * UrlQueryParts in a fixed order: camera, frame rate, resolution, compression, then showlength for
 * generation 2 firmware. The firmware generation decides the frame-rate parameter name and the
 * value sent for the maximum rate. A null or unexpected generation logs a warning and falls back
 * to the standard parameter.
 */
namespace AcsCore.VapixMediaStreaming
{
    using System;
    using System.Globalization;

    using AcsCore.VapixMediaStreaming.Private;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;

    /// <summary>
    /// Builds VAPIX MJPEG URLs.
    /// </summary>
    public static class VapixMjpegUrlBuilder
    {
        /// <summary>
        /// Returns a URL to an MJPEG video stream with the specified configuration.
        /// </summary>
        /// <param name="camera">Camera information and credentials.</param>
        /// <param name="videoConfiguration">Requested configuration.</param>
        /// <returns>URL to a VAPIX MJPEG stream.</returns>
        public static Uri GetUrl(AxisCamera camera, VideoConfiguration videoConfiguration)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(videoConfiguration, "videoConfiguration");

            var encoding = videoConfiguration.EncodingConfiguration.Encoding;
            // Rejects every encoding except M-JPEG, since this URL serves only M-JPEG.
            if (encoding != VideoEncoding.Mjpeg)
            {
                throw new MediaException(
                    "Video encoding must be M-JPEG. Found {0}.",
                    VideoEncodingConverter.ToText(encoding));
            }

            var urlQueryParts = new UrlQueryParts();

            // The view index is zero-based, but the camera parameter is one-based, so view 0 is
            // sent as 1.
            urlQueryParts.Add(MediaUrlParameters.CameraParameter, videoConfiguration.Source.VideoViewIndex + 1);

            // Frame rate
            SetFpsRequestText(urlQueryParts, camera, videoConfiguration.TargetFrameRate);

            // Resolution.
            SetVideoResolutionText(urlQueryParts, videoConfiguration.EncodingConfiguration.Resolution);

            // Compression.
            SetVideoCompressionText(urlQueryParts, videoConfiguration.EncodingConfiguration.Compression);

            // When a target frame rate is set and the generation is null or unexpected, the
            // warning is logged twice: once here and once by the frame-rate helper.
            if (camera.FirmwareGeneration != null)
            {
                switch (camera.FirmwareGeneration)
                {
                    case 2:
                        urlQueryParts.Add("showlength", MediaUrlParameters.EnabledValue);
                        break;

                    case 4:
                    case 5:
                        break;

                    default:
                        Log.Warn("Unexpected firmware version: \"{0}\"", camera.FirmwareGeneration);
                        break;
                }
            }
            else
            {
                Log.Warn("Unknown firmware version");
            }

            return
                new Uri(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}://{1}:{2}/axis-cgi/mjpg/video.cgi?{3}",
                        camera.Schema == SchemaMode.Http ? "http" : "https",
                        camera.Address,
                        camera.Schema == SchemaMode.Http ? camera.HttpPort : camera.HttpsPort,
                        urlQueryParts));
        }

        private static void SetFpsRequestText(UrlQueryParts queryParts, AxisCamera camera, double? targetFrameRate)
        {
            // A null target frame rate adds no frame-rate parameter at all.
            if (targetFrameRate != null)
            {
                var fps = GetFps(targetFrameRate.Value, camera);

                SetFpsRequestText(queryParts, camera, fps);
            }
        }

        private static void SetFpsRequestText(UrlQueryParts queryParts, AxisCamera camera, int fps)
        {
            if (camera.FirmwareGeneration != null)
            {
                switch (camera.FirmwareGeneration)
                {
                    // Only generation 2 uses the name "req_fps"; every other case, including null,
                    // uses the standard frame-rate parameter.
                    case 2:
                        queryParts.Add("req_fps", fps);
                        break;

                    case 4:
                    case 5:
                        queryParts.Add(MediaUrlParameters.FrameRateParameter, fps);
                        break;

                    default:
                        Log.Warn("Unexpected firmware version: \"{0}\"", camera.FirmwareGeneration);
                        queryParts.Add(MediaUrlParameters.FrameRateParameter, fps);
                        break;
                }
            }
            else
            {
                Log.Warn("Unknown firmware version");
                queryParts.Add(MediaUrlParameters.FrameRateParameter, fps);
            }
        }

        private static int GetFps(double targetFrameRate, AxisCamera camera)
        {
            // The maximum rate is sent as 1000 to generation 2 and as 0 to any other generation,
            // including a null one.
            if (targetFrameRate == VideoConfiguration.MaxTargetFrameRate)
            {
                if (camera.FirmwareGeneration != 2)
                {
                    return 0;
                }

                return 1000;
            }

            if (targetFrameRate > 0.0)
            {
                // Rounded up, so 12.5 gives 13 and 0.2 gives 1.
                return (int)Math.Ceiling(targetFrameRate);
            }

            // Reached for zero, negative values and NaN, since none of them passes the check
            // above.
            throw new MediaException(
                "Invalid target frame rate requested: " + targetFrameRate, ErrorMediaType.ErrorMediaLive);
        }

        private static void SetVideoResolutionText(UrlQueryParts queryParts, string resolution)
        {
            // A null or empty resolution is left out, so the camera uses its own resolution.
            if (!string.IsNullOrEmpty(resolution))
            {
                queryParts.Add(MediaUrlParameters.ResolutionParameter, resolution);
            }
        }

        private static void SetVideoCompressionText(UrlQueryParts queryParts, int? compression)
        {
            // A null compression is left out of the query.
            if (compression != null)
            {
                queryParts.Add(MediaUrlParameters.CompressionParameter, compression.Value);
            }
        }
    }
}
