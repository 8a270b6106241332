/*
 * Maps the two STO flags in TwinData to fixed parameter elements and back. Writing needs the whole
 * DataFromPs, mc_s and sto_info chain and otherwise yields nothing. Reading builds any missing
 * link of that chain before it sets STO_1 and STO_2.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdStoDataInService : BaseParameterService
    {
        public GroupIdStoDataInService(ILanguageService languageService)
            : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var result = new List<XElement>();

            if (twinData?.DataFromPs?.mc_s?.sto_info == null)
                return result;

            result.Add(CreateParameter("#00150011", GetPropertiesSto("sto_11h", twinData.DataFromPs.mc_s.sto_info.STO_1)));
            result.Add(CreateParameter("#00150012", GetPropertiesSto("sto_12h", twinData.DataFromPs.mc_s.sto_info.STO_2)));

            return result;
        }

        private IEnumerable<XElement> GetPropertiesSto(string key, bool val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            // Flags are written as "1" or "0" with a bool type, e.g. STO_1 true gives value "1".
            yield return CreatePropertyElement("value", "bool", val ? "1" : "0");
            yield return CreatePropertyElement("infotext", "string", "");
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            if (twinData.DataFromPs == null)
                twinData.DataFromPs = new DataFromPs();
            if (twinData.DataFromPs.mc_s == null)
                twinData.DataFromPs.mc_s = new UMCSSTO();
            if (twinData.DataFromPs.mc_s.sto_info == null)
                twinData.DataFromPs.mc_s.sto_info = new UStoInfo();

            // Both flags are assigned on every read, replacing whatever the object held.
            twinData.DataFromPs.mc_s.sto_info.STO_1 = Get<bool>(elements, "#00150011");
            twinData.DataFromPs.mc_s.sto_info.STO_2 = Get<bool>(elements, "#00150012");
        }
    }
}
