/*
 * Exception type that passes its message to the base Exception.
 */
using System;

namespace Gurock.SmartInspect.Router
{
    public class ServiceException : Exception
    {
        public ServiceException(string message)
            : base(message)
        {
        }
    }
}
