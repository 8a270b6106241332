/*
 * Serializes the error history list of a TwinData into one parameter per entry and rebuilds
 * entries from such parameters. Writing sorts the entries by time stamp and numbers them, so ids
 * follow position rather than any field of the error. Reading selects every element whose id
 * starts with "#000b" and maps its named properties back into new ErrorInfo objects. Float values
 * are written with the invariant culture, so the decimal separator stays "." in every locale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdErrorInfoService : BaseParameterService
    {
        public GroupIdErrorInfoService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            if (twinData?.ErrorInfo == null)
                return parameters;

            // Ids come from the position after sorting, as lower-case hex padded to four digits:
            // the oldest entry gets "#000b0000" and the eleventh gets "#000b000a". The x4 format
            // sets only a minimum width, so index 65536 would produce five digits.
            parameters.AddRange(twinData.ErrorInfo
                .OrderBy(x => x.time_stamp)
                .Select((t, i) =>
                    CreateParameter($"#000b{i:x4}", GetPropertiesForErrorInfo(t))));

            return parameters;
        }

        /// <summary>
        /// Property order is fixed. zusatzdaten is written under the name "drive_active", and
        /// visible_to_customer is always "1". The nine float measurements use the invariant
        /// culture.
        /// </summary>
        private static IEnumerable<XElement> GetPropertiesForErrorInfo(Models.ErrorInfo error)
        {
            yield return CreatePropertyElement("value", "ulong", error.fehlercode.ToString());
            yield return CreatePropertyElement("time_stamp", "ulong", error.time_stamp.ToString());
            yield return CreatePropertyElement("drive_active", "ulong", error.zusatzdaten.ToString());
            yield return CreatePropertyElement("visible_to_customer", "ulong", "1");
            yield return CreatePropertyElement("igbt_temp", "double", error.igbt_temp.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("f_soll", "double", error.f_soll.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("f_mech_filter", "double", error.f_mech_filter.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("u_zk", "double", error.u_zk.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("u_netz", "double", error.u_netz.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("i_motor", "double", error.i_motor.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("u_motor", "double", error.u_motor.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("p_zk", "double", error.p_zk.ToString(CultureInfo.InvariantCulture));
            yield return CreatePropertyElement("innentemp", "double", error.innentemp.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends to the existing list instead of replacing it, so calling this twice on the same
        /// TwinData adds each error twice. zusatzdaten is always set to 0, and entries keep the
        /// order that GetElementsIdStartWith returns.
        /// </summary>
        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            var errorInfo = twinData.ErrorInfo ?? (twinData.ErrorInfo = new List<Models.ErrorInfo>());
            errorInfo.AddRange(GetElementsIdStartWith(elements, "#000b")
                .Select(element => new Models.ErrorInfo
                {
                    f_mech_filter = GetFloat(element, "f_mech_filter"),
                    f_soll = GetFloat(element, "f_soll"),
                    p_zk = GetFloat(element, "p_zk"),
                    i_motor = GetFloat(element, "i_motor"),
                    fehlercode = GetUint(element, "value"),
                    igbt_temp = GetFloat(element, "igbt_temp"),
                    u_motor = GetFloat(element, "u_motor"),
                    time_stamp = GetUint(element, "time_stamp"),
                    innentemp = GetFloat(element, "innentemp"),
                    u_netz = GetFloat(element, "u_netz"),
                    u_zk = GetFloat(element, "u_zk"),
                    zusatzdaten = 0
                }));
        }
    }
}
