/*
 * Button states, numbered upward from NotPressed at zero.
 */
namespace Evravan.Forms.Droid.Renderers;

internal enum ButtonStates
{
    NotPressed = 0,
    Pressed,
    NotEnabled,
    Highlited
}
