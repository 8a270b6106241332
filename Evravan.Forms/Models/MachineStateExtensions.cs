/*
 * Casts the 4-byte int at startIndex to MachineState without checking that it is defined.
 */
using System;

namespace Evravan.Forms.Models
{
    public static class MachineStateExtensions
    {
        public static MachineState ParseMachineState(this byte[] data, int startIndex = 0)
        {
            return (MachineState)BitConverter.ToInt32(data, startIndex);
        }
    }
}
