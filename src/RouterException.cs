/*
 * Signals router misuse, such as a second default route or repeated Start.
 */
using System;

namespace Gurock.SmartInspect.Router
{
    public class RouterException : Exception
    {
        public RouterException(string message)
            : base(message)
        {
        }
    }
}
