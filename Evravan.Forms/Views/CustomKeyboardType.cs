/*
 * Two keyboard options with implicit values 0 and 1.
 */
namespace Evravan.Forms.Views
{
    public enum CustomKeyboardType
    {
        UseKeyBoardValue,
        Numeric
    }
}
