// Stand-in for the maker's Axis.MediaStreaming library: MediaException, written from AcsCore's callers.
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Axis.MediaStreaming
{
    [Serializable]
    public class MediaException : Exception
    {
        public MediaException()
        {
        }

        public MediaException(string message, params object[] args)
            : base(Format(message, args))
        {
        }

        public MediaException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public MediaException(Exception inner, string message)
            : base(message, inner)
        {
        }

        public MediaException(string message, ErrorMediaType errorType)
            : base(message)
        {
        }

        public MediaException(string paramName, object actualValue, string message)
            : base(message + " (" + paramName + ": " + actualValue + ")")
        {
        }

        protected MediaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string Format(string message, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return message;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, message, args);
            }
            catch (FormatException)
            {
                return message;
            }
        }
    }
}
