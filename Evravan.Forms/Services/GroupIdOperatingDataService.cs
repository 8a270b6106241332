/*
 * Converts the operating-data section between TwinData and "#0004…" parameters. On write,
 * TimestampConverter turns the two run-time counters into formatted strings, and on read
 * GetTimestamp parses them back. Power-on cycles become an unsigned integer parameter, and the
 * other four values use the shared number builder with their own unit and precision. Writing
 * returns an empty list when twinData or the section is null; reading creates the section if
 * needed.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Converters;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdOperatingDataService : BaseParameterService
    {
        public GroupIdOperatingDataService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            if (twinData?.OperatingData == null)
                return parameters;

            // Run times are written as display strings, not raw numbers, so reading them back
            // depends on GetTimestamp accepting the format that GetFormattedTimestamp produces.
            parameters.Add(CreateParameter("#00040001",
                GetPropertiesForSimpleString("opdata_1h",
                    TimestampConverter.GetFormattedTimestamp(twinData.OperatingData.netz_betriebs_zeit))));
            parameters.Add(CreateParameter("#00040002",
                GetPropertiesForSimpleString("opdata_2h",
                    TimestampConverter.GetFormattedTimestamp(twinData.OperatingData.betriebs_zeit))));
            parameters.Add(CreateParameter("#00040003",
                 GetPropertiesForPowerOn("opdata_3h",twinData.OperatingData.power_on_zyklen)));
            parameters.Add(CreateParameter("#00040004",
                GetPropertiesForNumberVal("opdata_4h", twinData.OperatingData.igbt_temp_mittel, "°C", 1)));
            parameters.Add(CreateParameter("#00040005",
                GetPropertiesForNumberVal("opdata_5h", twinData.OperatingData.i_motor_peak_mittel, "A", 1)));
            parameters.Add(CreateParameter("#00040006",
                GetPropertiesForNumberVal("opdata_6h", twinData.OperatingData.energie_elektr_gesamt, "kWh", 2)));
            parameters.Add(CreateParameter("#00040007",
                GetPropertiesForNumberVal("opdata_7h", twinData.OperatingData.leistungsklasse, "W", 2)));

            return parameters;
        }

        /// <summary>
        /// Three properties: read level 2, the label for key, and the cycle count as plain decimal
        /// text, so 1042 becomes "1042".
        /// </summary>
        private IEnumerable<XElement> GetPropertiesForPowerOn(string key, uint operatingDataPowerOnZyklen)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string",  GetLabel( key));
            yield return CreatePropertyElement("value", "ulong", operatingDataPowerOnZyklen.ToString());
        }
        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // twinData must be non-null. The section is created and attached if it is missing, and
            // then each field is assigned from its own id.
            var operatingData = twinData.OperatingData ?? (twinData.OperatingData = new Models.OperatingData());

            operatingData.netz_betriebs_zeit = GetTimestamp(Get<string>(elements, "#00040001"));
            operatingData.betriebs_zeit = GetTimestamp(Get<string>(elements, "#00040002"));
            operatingData.power_on_zyklen = Get<ushort>(elements, "#00040003");
            operatingData.igbt_temp_mittel = Get<float>(elements, "#00040004");
            operatingData.i_motor_peak_mittel = Get<float>(elements, "#00040005");
            operatingData.energie_elektr_gesamt = Get<float>(elements, "#00040006");
            operatingData.leistungsklasse = Get<float>(elements, "#00040007");
        }
    }
}
