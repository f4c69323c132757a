using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Identifies one file writer, i.e. one recording file (media and index) being written.
    /// </summary>
    public sealed class FileWriterId : IEquatable<FileWriterId>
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

        public bool Equals(FileWriterId other)
        {
            return other != null && Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileWriterId);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
