/*
 * Five mask values with implicit codes 0 to 4, used by the scramble and header services.
 */
namespace Evravan.Forms.Services
{
    public enum ScrambleMask
    {
        KI, KM, U2, KS, KV
    }
}
