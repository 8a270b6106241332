/*
 * Two modes with explicit values 0 and 1.
 */
namespace Evravan.Forms.ViewModels
{
    public enum ChooseMode
    {
        Frequenzstellbetrieb = 0,
        Festfrequenz = 1
    }
}
