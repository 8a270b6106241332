/*
 * Message-less exception whose type alone reports this case.
 */
using System;

namespace Evravan.Forms.Exceptions
{
    public class UnknownDeviceException : Exception
    {
        public UnknownDeviceException()
        {
        }
    }
}
