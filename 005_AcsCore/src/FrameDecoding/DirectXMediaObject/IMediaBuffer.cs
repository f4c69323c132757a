using System.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AcsCore.FrameDecoding.DirectXMediaObject
{
    /// <summary>
    /// Interface for IMediaBuffer, used for communication with DMO.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [Obfuscation(Exclude = true)]
    [Guid("59EFF8B9-938C-4A26-82F2-95CB84CDC837")]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface IMediaBuffer
    {
        /// <summary>
        /// Sets the size of the data in the buffer.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)] 
        int SetLength(uint length);

        /// <summary>
        /// Retrieves the maximum allowed length of the data to place in the buffer.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)] 
        int GetMaxLength(out uint maxLength);

        /// <summary>
        /// Retrieves the buffer and its length
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetBufferAndLength(out System.IntPtr buffer, out uint length);
    }
}
