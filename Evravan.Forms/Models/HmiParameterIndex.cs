/*
 * Fixed integer indexes with gaps between them; Unknown is -1, so it never equals any of the
 * listed indexes.
 */
namespace Evravan.Forms.Models
{
    public enum HmiParameterIndex : int
    {
        Unknown = -1,
        IstWerte = 1,
        Parametergruppen = 2,
        Fehlerspeicher = 4,
        AutoMotorident = 5,
        Steuern = 7,
        Expertenmodus = 8,
        Device = 31
    }
}
