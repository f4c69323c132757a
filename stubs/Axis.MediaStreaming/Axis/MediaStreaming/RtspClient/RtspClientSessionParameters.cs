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
            UserAgentName = userAgentName;
            ParameterNames = parameterNames ?? new string[0];
            IsFourthGenerationWithoutAudio = isFourthGenerationWithoutAudio;
            AllowBasicAuthentication = allowBasicAuthentication;
            MediaTimeMappingUpdated = mediaTimeMappingUpdated;
            MediaStartTime = mediaStartTime;
        }

        public Uri RtspUrl { get; }

        public string UserAgentName { get; }

        public IReadOnlyList<string> ParameterNames { get; }

        public bool IsFourthGenerationWithoutAudio { get; }

        public bool AllowBasicAuthentication { get; }

        public Action<DateTime, DateTime> MediaTimeMappingUpdated { get; }

        public DateTime? MediaStartTime { get; }
    }
}
