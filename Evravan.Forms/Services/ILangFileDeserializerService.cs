/*
 * Reads a language file into a dictionary from key to text for one SupportedLanguage.
 */
using System.Collections.Generic;
using System.IO;

namespace Evravan.Forms.Services
{
    public interface ILangFileDeserializerService
    {
        Dictionary<string, string> ParseDeviceTexts(StreamReader fileReader, SupportedLanguage lang);
    }
}
