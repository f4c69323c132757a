// Stand-in for the maker's Axis.MediaStreaming library: DataSpan, written from AcsCore's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Axis.MediaStreaming
{
    /// <summary>A run of data made of one or more byte array spans.</summary>
    public class DataSpan
    {
        private readonly IReadOnlyList<ByteArraySpan> spans;

        public DataSpan(IEnumerable<ByteArraySpan> spans)
        {
            this.spans = spans.ToArray();
            Length = (uint)this.spans.Sum(s => (long)s.Length);
        }

        public uint Length { get; }

        public static implicit operator DataSpan(ByteArraySpan span)
        {
            return span == null ? null : new DataSpan(new[] { span });
        }

        public static implicit operator DataSpan(byte[] array)
        {
            return array == null ? null : new DataSpan(new[] { new ByteArraySpan(array) });
        }

        public void WriteTo(Action<ByteArraySpan> write)
        {
            foreach (var span in spans)
            {
                write(span);
            }
        }

        public ByteArraySpan ToByteArraySpan()
        {
            return spans.Count == 1 ? spans[0] : new ByteArraySpan(ToByteArray());
        }

        public byte[] ToByteArray()
        {
            if (spans.Count == 1)
            {
                return spans[0].ToByteArray();
            }

            var result = new byte[Length];
            var offset = 0;
            foreach (var span in spans)
            {
                var bytes = span.ToByteArray();
                Array.Copy(bytes, 0, result, offset, bytes.Length);
                offset += bytes.Length;
            }

            return result;
        }
    }
}
