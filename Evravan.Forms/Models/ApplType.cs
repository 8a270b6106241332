/*
 * The first five application types take implicit values 0 to 4; the rest are pinned at 5 to 8.
 */
namespace Evravan.Forms.Models
{
    public enum ApplType
    {
        STANDARD,
        BASIC,
        ALPHA,
        SICHERHEIT,
        STD_FOLIE,

        ILT_MM_None = 5,
        ILT_MM20 = 6,
        ILT_MM30 = 7,
        ILT_MM40 = 8
    }
}
