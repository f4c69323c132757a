/*
 * Wraps a block of CoTaskMem memory of a fixed capacity together with a current data length, for
 * media objects to read and fill. The interface methods return HRESULT codes rather than throwing.
 * SetData is the managed way to fill the buffer, and Dispose frees the memory.
 */
using System;
using System.Runtime.InteropServices;

namespace AcsCore.FrameDecoding.DirectXMediaObject
{
    /// <summary>
    /// A media buffer in unmanaged memory of a fixed maximum length, handed to media objects.
    /// </summary>
    public class MediaBuffer : IMediaBuffer, IDisposable
    {
        /// <summary>
        /// The standard HRESULT for an invalid argument, which SetLength returns when the requested
        /// length is over capacity.
        /// </summary>
        private const int EInvalidArg = unchecked((int)0x80070057);
        private readonly uint maxLength;
        private IntPtr buffer;
        private uint length;

        public MediaBuffer(uint maxLength)
        {
            this.maxLength = maxLength;
            // At least one byte is allocated, so even a zero-capacity buffer has a usable pointer.
            buffer = Marshal.AllocCoTaskMem((int)Math.Max(1, maxLength));
        }

        public int SetLength(uint newLength)
        {
            if (newLength > maxLength)
            {
                // The length stays unchanged when the request is rejected.
                return EInvalidArg;
            }

            length = newLength;
            return 0;
        }

        public int GetMaxLength(out uint maximumLength)
        {
            maximumLength = maxLength;
            return 0;
        }

        public int GetBufferAndLength(out IntPtr bufferPointer, out uint bufferLength)
        {
            // The raw pointer is valid only until Dispose. Callers reading bufferLength bytes from
            // it see what SetData or the media object put there.
            bufferPointer = buffer;
            bufferLength = length;
            return 0;
        }

        /// <summary>Copies data into the buffer and sets its length.</summary>
        public void SetData(byte[] data)
        {
            // Checked before copying, so nothing is written past the allocation.
            if (data.Length > maxLength)
            {
                throw new ArgumentException("Data does not fit in the media buffer.", nameof(data));
            }

            Marshal.Copy(data, 0, buffer, data.Length);
            length = (uint)data.Length;
        }

        public void Dispose()
        {
            // A second call does nothing. After disposal, GetBufferAndLength hands out a zero
            // pointer.
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(buffer);
                buffer = IntPtr.Zero;
            }
        }
    }
}
