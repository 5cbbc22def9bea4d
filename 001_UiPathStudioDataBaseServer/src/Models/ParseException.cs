/*
 * A serializable exception that carries a message and an optional inner exception. The protected
 * constructor rebuilds it from serialization data, which the Serializable attribute relies on.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Studio.DataBaseServer.Models
{
    [Serializable]
    public class ParseException : Exception
    {
        public ParseException(string message)
            : base(message)
        {
        }

        public ParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
