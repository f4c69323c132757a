using System.Runtime.InteropServices;
using Axis.MediaStreaming;

namespace AcsCore.FrameDecoding
{
    /// <summary>
    /// Helpers for the HRESULTs that media objects return.
    /// </summary>
    public static class Utility
    {
        public static void ThrowExceptionForHResult(int hresult, string message)
        {
            if (hresult < 0)
            {
                throw new MediaException(message, Marshal.GetExceptionForHR(hresult));
            }
        }
    }
}
