/*
 * Converts the local input section between TwinData and "#0003…" parameters. Digital inputs are
 * written as bool parameters through a local builder, and analog inputs as voltage values with
 * precision 2 through the shared number builder. Writing returns an empty list when twinData or
 * the section is null. Reading creates the section if needed and assigns every field from the
 * parameter with the same id, as bool for the digital ids and as float for the analog ones.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdLocDataInService : BaseParameterService
    {
        public GroupIdLocDataInService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            if (twinData?.LOCDataIn == null)
                return parameters;

            parameters.Add(CreateParameter("#00030001", GetPropertiesForDigIn("input_1h", twinData.LOCDataIn.dig_in1)));
            parameters.Add(CreateParameter("#00030002", GetPropertiesForDigIn("input_2h", twinData.LOCDataIn.dig_in2)));
            parameters.Add(CreateParameter("#00030003", GetPropertiesForDigIn("input_3h", twinData.LOCDataIn.dig_in3)));
            parameters.Add(CreateParameter("#00030004", GetPropertiesForDigIn("input_4h", twinData.LOCDataIn.dig_in4)));
            // The freigabe_le flag sits at id "#00030005" with label key "input_5h". The two
            // digin_anin flags use the "input_7h"/"input_8h" keys, which the analog values at
            // "#00030021"/"#00030022" also use.
            parameters.Add(CreateParameter("#00030005", GetPropertiesForDigIn("input_5h", twinData.LOCDataIn.freigabe_le)));
            parameters.Add(CreateParameter("#00030007", GetPropertiesForDigIn("input_7h", twinData.LOCDataIn.digin_anin1)));
            parameters.Add(CreateParameter("#00030008", GetPropertiesForDigIn("input_8h", twinData.LOCDataIn.digin_anin2)));
            // This entry passes an empty key, so its label is whatever GetLabel returns for that
            // key.
            parameters.Add(CreateParameter("#00030009", GetPropertiesForDigIn("", twinData.LOCDataIn.ftaster_in1)));
            parameters.Add(CreateParameter("#00030021", GetPropertiesForNumberVal("input_7h", twinData.LOCDataIn.an_in_1, "V", 2)));
            parameters.Add(CreateParameter("#00030022", GetPropertiesForNumberVal("input_8h", twinData.LOCDataIn.an_in_2, "V", 2)));
            parameters.Add(CreateParameter("#00030023", GetPropertiesForNumberVal("input_23h", twinData.LOCDataIn.an_in_poti, "V", 2)));

            return parameters;
        }

        /// <summary>
        /// Four properties per digital input: read level 2, the label for key, the state as "1" or
        /// "0", and an empty infotext. Unlike the control group's builder, no write level is
        /// emitted.
        /// </summary>
        private IEnumerable<XElement> GetPropertiesForDigIn(string key, bool digIn)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement("value", "bool", digIn ? "1" : "0");
            yield return CreatePropertyElement("infotext", "string", "");
        }

        /// <summary>
        /// Each assignment reads its own id, so their order does not matter. Ids absent from
        /// elements get whatever Get returns for a missing parameter.
        /// </summary>
        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            var locDataIn = twinData.LOCDataIn ?? (twinData.LOCDataIn = new Models.LOCDataIn());

            locDataIn.dig_in1 = Get<bool>(elements, "#00030001");
            locDataIn.dig_in2 = Get<bool>(elements, "#00030002");
            locDataIn.dig_in3 = Get<bool>(elements, "#00030003");
            locDataIn.dig_in4 = Get<bool>(elements, "#00030004");
            locDataIn.freigabe_le = Get<bool>(elements, "#00030005");
            locDataIn.digin_anin1 = Get<bool>(elements, "#00030007");
            locDataIn.digin_anin2 = Get<bool>(elements, "#00030008");
            locDataIn.ftaster_in1 = Get<bool>(elements, "#00030009");
            locDataIn.an_in_1 = Get<float>(elements, "#00030021");
            locDataIn.an_in_2 = Get<float>(elements, "#00030022");
            locDataIn.an_in_poti = Get<float>(elements, "#00030023");
        }
    }
}
