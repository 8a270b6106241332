using System.Collections.Generic;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// The texts of the selected language, one key-to-text map per language file. A map stays
    /// null until its file has been loaded.
    /// </summary>
    public class LangDictionary
    {
        /// <summary>
        /// App texts (multilang.apptexts.csv).
        /// </summary>
        public Dictionary<string, string> Ui { get; set; }

        /// <summary>
        /// Device texts (multilang.devicetexts.csv).
        /// </summary>
        public Dictionary<string, string> Protocol { get; set; }

        /// <summary>
        /// Whitelabel texts (multilang.whitelabeltexts.csv); they override the other two.
        /// </summary>
        public Dictionary<string, string> Whitelabel { get; set; }
    }
}
