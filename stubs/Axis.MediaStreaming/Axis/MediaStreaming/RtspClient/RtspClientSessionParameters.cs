// Stand-in for the maker's Axis.MediaStreaming library: RtspClientSessionParameters, written from AcsCore's callers.
using System;
using System.Collections.Generic;

namespace Axis.MediaStreaming.RtspClient
{
    public class RtspClientSessionParameters
    {
        public RtspClientSessionParameters(
            Uri rtspUrl,
            string userAgentName,
            IReadOnlyList<string> parameterNames = null,
            bool isFourthGenerationWithoutAudio = false,
            bool allowBasicAuthentication = true,
            Action<DateTime, DateTime> mediaTimeMappingUpdated = null,
            DateTime? mediaStartTime = null)
        {
            RtspUrl = rtspUrl;
            MediaStartTime = mediaStartTime;
        }

        public Uri RtspUrl { get; }

        public DateTime? MediaStartTime { get; }
    }
}
