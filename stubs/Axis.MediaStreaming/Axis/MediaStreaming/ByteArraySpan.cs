// Stand-in for the maker's Axis.MediaStreaming library: ByteArraySpan, written from AcsCore's callers.
using System;
using System.Collections.Generic;

namespace Axis.MediaStreaming
{
    /// <summary>A window (index, length) on a byte array, handed on without copying.</summary>
    public class ByteArraySpan
    {
        private readonly byte[] array;
        private readonly uint index;

        public ByteArraySpan(byte[] array)
            : this(array, 0, (uint)array.Length)
        {
        }

        public ByteArraySpan(byte[] array, uint index, uint length)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if ((ulong)index + length > (ulong)array.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            this.array = array;
            this.index = index;
            Length = length;
        }

        public uint Length { get; }

        public static implicit operator ByteArraySpan(byte[] array)
        {
            return array == null ? null : new ByteArraySpan(array);
        }

        public void WriteTo(Action<IReadOnlyList<byte>, uint, uint> write)
        {
            write(array, index, Length);
        }

        public byte[] ToByteArray()
        {
            if (index == 0 && Length == array.Length)
            {
                return array;
            }

            var result = new byte[Length];
            Array.Copy(array, index, result, 0, Length);
            return result;
        }

        public override string ToString()
        {
            return "ByteArraySpan " + Length + " bytes";
        }
    }
}
