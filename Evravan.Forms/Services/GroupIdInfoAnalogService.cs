/*
 * Exposes the analog input/output info section as four voltage parameters under "#0009…" ids and
 * reads them back. The two inputs use a local property builder with fixed display metadata, while
 * the two outputs go through the shared GetPropertiesForNumberVal with unit "V" and precision 2.
 * Writing returns an empty list when twinData or the section is null. Reading creates the section
 * if needed and assigns all four fields.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdInfoAnalogService : BaseParameterService
    {
        public GroupIdInfoAnalogService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            if (twinData?.InfoAnalogInOut == null)
                return parameters;

            parameters.Add(CreateParameter("#00090001",
                GetPropertiesForInfoAnalogInOut("input_7h", twinData.InfoAnalogInOut.an_in_1)));
            parameters.Add(CreateParameter("#00090002",
                GetPropertiesForInfoAnalogInOut("input_8h", twinData.InfoAnalogInOut.an_in_2)));
            parameters.Add(CreateParameter("#00090003",
                GetPropertiesForNumberVal("infoanalog_3h", twinData.InfoAnalogInOut.an_out_1, "V", 2)));
            parameters.Add(CreateParameter("#00090004",
                GetPropertiesForNumberVal("infoanalog_4h", twinData.InfoAnalogInOut.an_out_2, "V", 2)));

            return parameters;
        }

        /// <summary>
        /// Property block for an analog input: read level 2, the label for key, unit "V", precision
        /// 2, and an identity scaling (slope 1, intercept 0, both scale limits 0). Only label and
        /// value depend on the arguments; unscaled_value is always "0" and infotext is empty. The
        /// value uses the invariant culture, so 3.3f is written as "3.3".
        /// </summary>
        private IEnumerable<XElement> GetPropertiesForInfoAnalogInOut(string key, float val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement("unscaled_value", "double", "0");
            yield return CreatePropertyElement("infotext", "string", "");
            yield return CreatePropertyElement("unit", "string", "V");
            yield return CreatePropertyElement("prec", "long", "2");
            yield return CreatePropertyElement("phys slop", "double", "1");
            yield return CreatePropertyElement("phys yintercept", "double", "0");
            yield return CreatePropertyElement("value", "double", val.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("scale_lo", "double", "0");
            yield return CreatePropertyElement("scale_hi", "double", "0");
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // Because the section is created on demand, twinData.InfoAnalogInOut is non-null after
            // this call even when elements contain no "#0009" ids.
            var infoAnalogInOut = twinData.InfoAnalogInOut ?? (twinData.InfoAnalogInOut = new Models.InfoAnalogInOut());

            infoAnalogInOut.an_in_1 = Get<float>(elements, "#00090001");
            infoAnalogInOut.an_in_2 = Get<float>(elements, "#00090002");
            infoAnalogInOut.an_out_1 = Get<float>(elements, "#00090003");
            infoAnalogInOut.an_out_2 = Get<float>(elements, "#00090004");
        }
    }
}
