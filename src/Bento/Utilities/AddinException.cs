using System;
using System.Runtime.Serialization;

namespace RalveZo.Bento.Utilities
{
    [Serializable]
    public class AddinException : Exception
    {
        public AddinException() : base()
        {
            Message = base.Message;
        }

        public AddinException(string message) : base(message)
        {
            Message = message;
        }

        /// <summary>
        /// innerException must not be null, because its message is read here.
        /// </summary>
        public AddinException(string message, Exception innerException) : base(message, innerException)
        {
            Message = message;
            InnerExceptionMessage = innerException.Message;
        }

        protected AddinException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Message = base.Message;
            InnerExceptionMessage = InnerException?.Message;
        }

        /// <summary>
        /// This is a getter-only override, set by every constructor: the parameterless and
        /// serialization constructors take the base exception's text.
        /// </summary>
        public override string Message { get; }
        public string InnerExceptionMessage { get; }
    }
}
