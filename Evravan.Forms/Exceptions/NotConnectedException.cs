/*
 * Plain exception, with an optional message, whose type alone marks this case.
 */
using System;

namespace Evravan.Forms.Exceptions
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException()
        { }

        public NotConnectedException(string message)
            : base(message)
        { }
    }
}
