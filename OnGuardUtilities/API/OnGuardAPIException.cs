/*
 * Defines the exception type this API raises for connection, access, permission and WMI failures,
 * with the three usual Exception constructors.
 */
using System;

namespace OnGuardUtilities.API
{
    public class OnGuardAPIException : Exception
    {
        public OnGuardAPIException() : base ()
        {
        }

        public OnGuardAPIException(string message) : base(message) // Message: Relevant in testing stage
        {
        }

        public OnGuardAPIException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
