/*
 * Commands with fixed codes 0 to 2, taken by SetBusControlWord on the drive control service.
 */
namespace Evravan.Forms.Models
{
    public enum BusControlWord
    {
        Start = 0,
        Stop = 1,
        Reset = 2
    }
}
