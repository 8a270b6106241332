/*
 * Nine languages with implicit values 0 to 8, with English first at 0.
 */
namespace Evravan.Forms.Services
{
    public enum SupportedLanguage
    {
        English, German, Italian, Spanish, Russian, French, Dutch, Chinese, Portuguese
    }
}
