/*
 * Plain exception, with or without a message, whose type alone marks this case.
 */
using System;

namespace Evravan.Forms.Exceptions
{
    public class NoBluetoothDeviceException : Exception
    {
        public NoBluetoothDeviceException()
        {
        }

        public NoBluetoothDeviceException(string message)
            : base(message)
        {
        }
    }
}
