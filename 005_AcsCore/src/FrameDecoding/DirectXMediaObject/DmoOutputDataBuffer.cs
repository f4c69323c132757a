using AcsCore.FrameDecoding.DirectXMediaObject.Flags;
using System.Runtime.InteropServices;
using System.Reflection;

namespace AcsCore.FrameDecoding.DirectXMediaObject
{
    /// <summary>
    /// Describes an output buffer for the DMO.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DmoOutputDataBuffer
    {
        /// <summary>
        /// Contains a pointer to the buffer's IMediaBuffer interface.
        /// </summary>
        [MarshalAs(UnmanagedType.Interface)]
        public IMediaBuffer buffer;

        /// <summary>
        /// Bitwise combination of zero or more flags from the DMO_OUTPUT_DATA_BUFFER_FLAGS enumeration.
        /// </summary>
        public DmoOutputDataBufferFlags status;

        /// <summary>
        /// Specifies a time stamp for the output data,
        /// </summary>
        public long timestamp;

        /// <summary>
        /// Specifies the time duration of the output data in the buffer.
        /// </summary>
        public long timelength;
    }
}
