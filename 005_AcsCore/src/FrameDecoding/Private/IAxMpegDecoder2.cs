/*
 * Declares an internal COM interface of the MPEG decoder with three integer settings: deinterlace
 * flags, deblocking and quality. Each setting has a getter, a setter and a Props setter, and each
 * returns its HRESULT as an int. Since the interface is IUnknown-based, the nine methods are
 * matched by position and must keep this order.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace AcsCore.FrameDecoding.Private
{
    /// <summary>
    /// The IAxMPEGDecoder2 interface.
    /// </summary>
    [ComImportAttribute()]
    [SuppressUnmanagedCodeSecurityAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ad61a4b9-b878-47c8-a2fa-ff18786dc520")]
    [Obfuscation(Exclude = true)]
    internal interface IAxMpegDecoder2
    {
        #region Functions
        /// <summary>
        /// The out value is meaningful only when the returned HRESULT shows success.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetDeinterlaceFlags(out int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetDeinterlaceFlags(int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetDeinterlaceFlagsProps(int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetDeblock(out int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetDeblock(int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetDeblockProps(int value);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetQualitySettings(out int setting);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetQualitySettings(int setting);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetQualitySettingsProps(int setting);
        #endregion
    }
}
