using System;
using System.Runtime.InteropServices;

namespace AcsCore.FrameDecoding.DirectXMediaObject
{
    /// <summary>
    /// A DirectShow media type (AM_MEDIA_TYPE) as media objects take and hand out. The format
    /// block is CoTaskMem memory owned by this instance and freed on Dispose.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AmMediaType : IDisposable
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unknownPointer;
        public int formatSize;
        public IntPtr formatPointer;

        public void Dispose()
        {
            if (formatPointer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(formatPointer);
                formatPointer = IntPtr.Zero;
                formatSize = 0;
            }

            if (unknownPointer != IntPtr.Zero)
            {
                Marshal.Release(unknownPointer);
                unknownPointer = IntPtr.Zero;
            }
        }
    }
}
