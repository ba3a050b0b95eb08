using System;

namespace RalveZo.Revit.Exceptions
{
    /// <summary>
    /// A library operation on the Revit model failed; the cause is the inner exception.
    /// </summary>
    public class RalveZoRevitException : Exception
    {
        public RalveZoRevitException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
