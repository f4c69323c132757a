using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Identifies one file writer, i.e. one recording file (media and index) being written.
    /// </summary>
    public sealed class FileWriterId
    {
        public FileWriterId(Guid value)
        {
            Value = value;
        }

        public Guid Value { get; }

        public static FileWriterId NewId()
        {
            return new FileWriterId(Guid.NewGuid());
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
