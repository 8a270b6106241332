/*
 * Two error categories with implicit values 0 and 1, named like the Appl and LE masks from
 * GetErrors.
 */
namespace Evravan.Forms.Models
{
    public enum ErrorType
    {
        Appl,
        LE // Power
    }
}
