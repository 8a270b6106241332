/*
 * Exception carrying one raw error byte, shown in the message as lowercase hex, e.g. "SpfError:
 * 0x1a".
 */
using System;

namespace Evravan.Forms.Exceptions
{
    public class SpfErrorException : Exception
    {
        public byte SpfError { get; private set; }

        public SpfErrorException(byte spferror)
            : base($"SpfError: 0x{spferror:x2}")
        {
            SpfError = spferror;
        }
    }
}
