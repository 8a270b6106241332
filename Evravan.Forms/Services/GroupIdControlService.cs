/*
 * Maps the control group of a TwinData snapshot to parameter XML elements and back. The first
 * Create overload gathers values from up to four sections (local inputs, analog info, outputs,
 * custom operating data), skips any section that is null, and wraps each value in a parameter with
 * a fixed "#000d…" id and the label GetLabel returns for a key. The second overload reverses this:
 * it makes sure all four sections exist on the TwinData, then fills each field from the parameter
 * with the same id. A value only survives a write/read round trip if both overloads use the same
 * id for it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using static Evravan.Forms.Services.BaseParameterService;

namespace Evravan.Forms.Services
{
    public class GroupIdControlService : BaseParameterService
    {
        public GroupIdControlService(ILanguageService languageService) : base(languageService)
        {
        }

        /// <summary>
        /// Elements are built in a fixed order. Each section is handled on its own, so a null
        /// Outputs leaves out only the four output ids and the other sections are still emitted.
        /// </summary>
        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            #region LOCDataIn

            // A null section adds nothing to the list instead of throwing, so a partly filled
            // TwinData still yields the parameters it can.
            if (twinData.LOCDataIn != null)
            {
                parameters.Add(CreateParameter("#000d0001",
                    GetPropertiesForGroupId("input_7h", twinData.LOCDataIn.an_in_1)));
                parameters.Add(CreateParameter("#000d0002",
                    GetPropertiesForGroupId("input_8h", twinData.LOCDataIn.an_in_2)));
                parameters.Add(CreateParameter("#000d000b",
                    GetPropertiesForGroupId("input_1h", twinData.LOCDataIn.dig_in1)));
                parameters.Add(CreateParameter("#000d000c",
                    GetPropertiesForGroupId("input_2h", twinData.LOCDataIn.dig_in2)));
                parameters.Add(CreateParameter("#000d000d",
                    GetPropertiesForGroupId("input_3h", twinData.LOCDataIn.dig_in3)));
                parameters.Add(CreateParameter("#000d000e",
                    GetPropertiesForGroupId("input_4h", twinData.LOCDataIn.dig_in4)));
                parameters.Add(CreateParameter("#000d000f",
                    GetPropertiesForGroupId("input_fh", twinData.LOCDataIn.dig_in5)));
                parameters.Add(CreateParameter("#000d005e",
                    GetPropertiesForGroupId("input_5h", twinData.LOCDataIn.freigabe_le)));
            }

            #endregion

            #region InfoAnalogInOut

            if (twinData.InfoAnalogInOut != null)
            {
                parameters.Add(CreateParameter("#000d0015",
                    GetPropertiesForGroupId("infoanalog_3h", twinData.InfoAnalogInOut.an_out_1)));
            }

            #endregion

            #region Outputs

            if (twinData.Outputs != null)
            {
                parameters.Add(CreateParameter("#000d001f",
                    GetPropertiesForGroupId("input_7h", twinData.Outputs.Dig_Out1)));
                parameters.Add(CreateParameter("#000d0020",
                    GetPropertiesForGroupId("input_8h", twinData.Outputs.Dig_Out2)));
                parameters.Add(CreateParameter("#000d0029",
                    GetPropertiesForGroupId("output_3h", twinData.Outputs.Relais1)));
                parameters.Add(CreateParameter("#000d002a",
                    GetPropertiesForGroupId("output_4h", twinData.Outputs.Relais2)));
            }

            #endregion

            #region CustomOperatingData

            if (twinData.CustomOperatingData != null)
            {
                parameters.Add(CreateParameter("#000d005d",
                    GetPropertiesForGroupId("actvalue_4Eh", twinData.CustomOperatingData.f_soll)));
            }

            #endregion

            return parameters;
        }

        /// <summary>
        /// Property set for a numeric control value: read and write levels both 2, the label for
        /// key, the value in the invariant culture, and manual override always "0". For example,
        /// 12.5f is written as "12.5" whatever the current locale. Because this is an iterator,
        /// GetLabel runs only when CreateParameter enumerates the sequence.
        /// </summary>
        private IEnumerable<XElement> GetPropertiesForGroupId(string key, float val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement("pwl_wr", "long", "2");
            yield return CreatePropertyElement("value", "double", val.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("manual override", "bool", "0");
        }


        /// <summary>
        /// Same layout as the float overload, but the value is typed bool and written as "1" or
        /// "0". Overload resolution picks this version for the dig_in, Dig_Out, Relais and
        /// freigabe_le fields.
        /// </summary>
        private IEnumerable<XElement> GetPropertiesForGroupId(string key, bool val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement("pwl_wr", "long", "2");
            yield return CreatePropertyElement("value", "bool", val ? "1" : "0");
            yield return CreatePropertyElement("manual override", "bool", "0");
        }

        /// <summary>
        /// Reads values back into twinData. Each missing section is created and attached first, so
        /// after this call all four sections are non-null even when elements hold none of their
        /// ids. Unlike the write overload, twinData itself must not be null.
        /// </summary>
        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // The ?? with assignment both stores a new section on twinData and keeps a local
            // reference, so the writes below land on the object that twinData holds.
            var locDataIn = twinData.LOCDataIn ?? (twinData.LOCDataIn = new Models.LOCDataIn());
            var infoAnalogInOut = twinData.InfoAnalogInOut ?? (twinData.InfoAnalogInOut = new Models.InfoAnalogInOut());
            var outputs = twinData.Outputs ?? (twinData.Outputs = new Models.Outputs());
            var customOperatingData = twinData.CustomOperatingData ?? (twinData.CustomOperatingData = new Models.CustomOperatingData());

            locDataIn.an_in_1 = Get<float>(elements, "#000d0001");
            locDataIn.an_in_2 = Get<float>(elements, "#000d0002");
            locDataIn.dig_in1 = Get<bool>(elements, "#000d000b");
            locDataIn.dig_in2 = Get<bool>(elements, "#000d000c");
            locDataIn.dig_in3 = Get<bool>(elements, "#000d000d");
            locDataIn.dig_in4 = Get<bool>(elements, "#000d000e");
            locDataIn.dig_in5 = Get<bool>(elements, "#000d000f");
            infoAnalogInOut.an_out_1 = Get<float>(elements, "#000d0015");
            outputs.Dig_Out1 = Get<bool>(elements, "#000d001f");
            outputs.Dig_Out2 = Get<bool>(elements, "#000d0020");
            outputs.Relais1 = Get<bool>(elements, "#000d0029");
            outputs.Relais2 = Get<bool>(elements, "#000d002a");
            customOperatingData.f_soll = Get<float>(elements, "#000d005d");
            locDataIn.freigabe_le = Get<bool>(elements, "#000d005e");
        }
    }
}
