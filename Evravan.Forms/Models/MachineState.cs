/*
 * States 0 to 6 form one contiguous block, while running and off sit apart at 100 and 101;
 * GetMachineState returns this type.
 */
namespace Evravan.Forms.Models
{
    public enum MachineState
    {
        parameter_verteilen = 0,
        versionsinfo_verteilen = 1,
        betriebsbereit = 2,
        betrieb = 3,
        self_comissioning = 4,
        fehlerstopp = 5,
        parameter_reset = 6,
        running = 100,
        off = 101
    }
}
