/*
 * Serializes the list of HMI parameters in a TwinData, one XML parameter per entry, and rebuilds
 * that list from XML. Each id combines the MMI group id and the parameter's Index as hex. Its
 * properties carry metadata such as group, access levels and names, plus the limits, default value
 * and actual value. Reading selects elements whose id starts with "#000e" and creates a new
 * Parameter for each one, appending to any list already present.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdMmiDataService : BaseParameterService
    {
        public GroupIdMmiDataService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            if (twinData?.HmiParameter == null)
                return parameters;

            // Entries are written in list order; two parameters with the same Index produce the
            // same id.
            foreach (var parameter in twinData.HmiParameter)
            {
                parameters.Add(CreateParameter(CreateMmiParameterId(parameter), GetProperties(parameter)));
            }

            return parameters;
        }

        /// <summary>
        /// The unit and both name fields pass through RemoveIllegalChars before being stored, and
        /// the label is always empty. The four float values go through GetValue and are read back
        /// with GetFloat.
        /// </summary>
        private static IEnumerable<XElement> GetProperties(Models.Parameter parameter)
        {
            yield return CreatePropertyElement("label", "string", "");
            yield return CreatePropertyElement("unit", "string",
                RemoveIllegalChars(parameter.PhyUnit));
            yield return CreatePropertyElement("group", "uint16", parameter.Group.ToString());
            yield return CreatePropertyElement("index", "uint16", parameter.Index.ToString());
            yield return CreatePropertyElement("group_index", "uint8", parameter.GroupIndex.ToString());
            yield return CreatePropertyElement("ucsel", "uint16", parameter.Ucsel.ToString());
            yield return CreatePropertyElement("pwl_rd", "uint8", parameter.PwlRd.ToString());
            yield return CreatePropertyElement("pwl_wr", "uint8", parameter.PwlWr.ToString());
            yield return CreatePropertyElement("status", "uint8", parameter.Status.ToString());
            yield return CreatePropertyElement("def_name", "string",
                RemoveIllegalChars(parameter.DefName));
            yield return CreatePropertyElement("usr_name", "string",
                RemoveIllegalChars(parameter.UsrName));
            yield return CreatePropertyElement("mmi_limit_lo", "ulong", GetValue(parameter.LimitLo));
            yield return CreatePropertyElement("mmi_limit_hi", "ulong", GetValue(parameter.LimitHi));
            yield return CreatePropertyElement("mmi_value_def", "ulong", GetValue(parameter.ValueDef));
            yield return CreatePropertyElement("mmi_value", "ulong", GetValue(parameter.ValueAct));
        }

        /// <summary>
        /// Builds "#" plus the group id and Index, each formatted as lower-case hex padded to four
        /// digits; for example, Index 26 gives the suffix "001a". The reader below filters on the
        /// prefix "#000e", so this group id must format to "000e" for written parameters to be
        /// found again.
        /// </summary>
        private static string CreateMmiParameterId(Models.Parameter parameter)
        {
            return $"#{(int)GroupID.GROUP_ID_MMI_DATA:x4}{parameter.Index:x4}";
        }
        
        /// <summary>
        /// NaN is replaced with "0.0" so the XML never carries "NaN". Other values use the
        /// invariant culture, so 0.25f becomes "0.25".
        /// </summary>
        private static string GetValue(float val)
        {
            if (float.IsNaN(val))
                return "0.0";

            return val.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Appends rather than replaces, so reading into a TwinData that already has HMI parameters
        /// keeps them and adds the new ones. twinData must be non-null.
        /// </summary>
        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            var parameters = twinData.HmiParameter ?? (twinData.HmiParameter = new List<Models.Parameter>());
            parameters.AddRange(GetElementsIdStartWith(elements, "#000e")
                .Select(element => new Models.Parameter
                {
                    Index = GetUshort(element, "index"),
                    GroupIndex = GetByte(element, "group_index"),
                    ValueAct = GetFloat(element, "mmi_value"),
                    LimitHi = GetFloat(element, "mmi_limit_hi"),
                    LimitLo = GetFloat(element, "mmi_limit_lo"),
                    ValueDef = GetFloat(element, "mmi_value_def"),
                    Ucsel = GetUshort(element, "ucsel"),
                    DefName = GetString(element, "def_name"),
                    Group = GetUshort(element, "group"),
                    PwlWr = GetByte(element, "pwl_wr"),
                    Status = GetByte(element, "status"),
                    PwlRd = GetByte(element, "pwl_rd"),
                    UsrName = GetString(element, "usr_name")
                }));
        }
    }
}
