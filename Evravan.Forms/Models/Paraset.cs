/*
 * Two parameter sets with values 0 and 1, returned by GetActiveParaSet and passed to
 * parameter-setting calls.
 */
namespace Evravan.Forms.Models
{
    public enum Paraset
    {
        ActValue = 0,
        DefValue = 1
    }
}
