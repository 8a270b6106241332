/*
 * Builds float value entries from TwinData's measured and operating values and restores those
 * values from elements. Create(TwinData) emits one element per value under a fixed id, grouped by
 * whether DataFromPs, CustomOperatingData or each nullable Sps input and output is present.
 * GetPropertiesUtabFloat turns each value into its property list. Create(elements, twinData) reads
 * every id back into the same fields. Some DataFromPs entries take their group index and scale
 * bounds from fixed positions in the parameter list, so writing depends on that list being filled
 * first.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public class GroupIdUtabFloatService : BaseParameterService
    {
        public GroupIdUtabFloatService(ILanguageService languageService)
            : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var elements = new List<XElement>();
            // twinData must not be null here. When DataFromPs is set, Parameter must also be set
            // and hold at least 327 entries, because positions up to 326 are read; otherwise the
            // list indexer throws.
            if (twinData.DataFromPs != null)
            {
                // The actual frequency takes its scale bounds from list entries 0 and 1 through
                // GetActData, so they follow the active parameter set.
                elements.Add(CreateParameter("#00060049",
                    GetPropertiesUtabFloat("actvalue_49h", twinData.DataFromPs.f_act_f, "Hz", 2, twinData.Parameter[0].GroupIndex, GetActData(twinData, 0), GetActData(twinData, 1))));
                // Group index and both scale bounds come from the same list entry, converted with
                // the invariant culture.
                elements.Add(CreateParameter("#0006004a",
                    GetPropertiesUtabFloat("actvalue_4Ah", twinData.DataFromPs.u_motor, "V", 2, twinData.Parameter[324].GroupIndex, twinData.Parameter[324].LimitLo.ToString(CultureInfo.InvariantCulture), twinData.Parameter[324].LimitHi.ToString(CultureInfo.InvariantCulture))));
                elements.Add(CreateParameter("#0006004b",
                    GetPropertiesUtabFloat("actvalue_4Bh", twinData.DataFromPs.i_motor, "A", 2, twinData.Parameter[326].GroupIndex, twinData.Parameter[326].LimitLo.ToString(CultureInfo.InvariantCulture), twinData.Parameter[326].LimitHi.ToString(CultureInfo.InvariantCulture))));
                elements.Add(CreateParameter("#0006004c",
                    GetPropertiesUtabFloat("actvalue_4Ch", twinData.DataFromPs.igbt_temp, "°C", 2, twinData.Parameter[309].GroupIndex, twinData.Parameter[310].LimitLo.ToString(CultureInfo.InvariantCulture), twinData.Parameter[309].LimitHi.ToString(CultureInfo.InvariantCulture))));
                // Entries without a backing parameter use group index 1 and pass null bounds, so
                // they get no scale_lo or scale_hi.
                elements.Add(CreateParameter("#0006004d",
                    GetPropertiesUtabFloat("actvalue_4Dh", twinData.DataFromPs.ud, "V", 2, 1, null, null)));
                // The set frequency comes from CustomOperatingData, so its entry is missing when
                // that is absent.
                if (twinData.CustomOperatingData != null)
                    elements.Add(CreateParameter("#0006004e",
                        GetPropertiesUtabFloat("actvalue_4Eh", twinData.CustomOperatingData.f_soll, "Hz", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060060",
                    GetPropertiesUtabFloat("actvalue_60h", twinData.DataFromPs.un, "V", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060061",
                    GetPropertiesUtabFloat("actvalue_61h", twinData.DataFromPs.p_zk, "W", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060062",
                    GetPropertiesUtabFloat("actvalue_62h", twinData.DataFromPs.id, "A", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060064",
                    GetPropertiesUtabFloat("actvalue_64h", twinData.DataFromPs.epower, "W", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060065",
                    GetPropertiesUtabFloat("actvalue_65h", twinData.DataFromPs.torque, "Nm", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060066",
                    GetPropertiesUtabFloat("actvalue_66h", twinData.DataFromPs.innen_temp, "°C", 2, 1, null, null)));
                elements.Add(CreateParameter("#00060068",
                    GetPropertiesUtabFloat("actvalue_68h", twinData.DataFromPs.f_set, "Hz", 2, 1, null, null)));
            }

            // This block depends only on CustomOperatingData, so these entries appear even when
            // DataFromPs is null.
            if (twinData.CustomOperatingData != null)
            {
                elements.Add(CreateParameter("#0006009e",
                    GetPropertiesUtabFloat("actvalue_9Eh", twinData.CustomOperatingData.drehzahl_u_min, "rpm", 2, 1, null, null)));
                elements.Add(CreateParameter("#0006008a",
                    GetPropertiesUtabFloat("actvalue_8Ah", twinData.CustomOperatingData.pid_ist, "%", 2, 1, null, null)));
                elements.Add(CreateParameter("#0006008b",
                    GetPropertiesUtabFloat("actvalue_8Bh", twinData.CustomOperatingData.pid_soll, "%", 2, 1, null, null)));
                elements.Add(CreateParameter("#000600b8",
                    GetPropertiesUtabFloat("actvalue_b8h", twinData.CustomOperatingData.bus_sollwert, "%", 2, 1, null, null)));
            }

            // Each Sps value is optional and is emitted only when it has a value, with no unit and
            // precision 1.
            if (twinData.SpsInput2 != null)
                elements.Add(CreateParameter("#000600aa",
                    GetPropertiesUtabFloat("actvalue_aah", twinData.SpsInput2.Value, "", 1, 1, null, null)));
            if (twinData.SpsInput3 != null)
                elements.Add(CreateParameter("#000600ab",
                    GetPropertiesUtabFloat("actvalue_abh", twinData.SpsInput3.Value, "", 1, 1, null, null)));
            if (twinData.SpsInput4 != null)
                elements.Add(CreateParameter("#000600ac",
                    GetPropertiesUtabFloat("actvalue_ach", twinData.SpsInput4.Value, "", 1, 1, null, null)));

            if (twinData.SpsOutput2 != null)
                elements.Add(CreateParameter("#000600a6",
                    GetPropertiesUtabFloat("actvalue_a6h", twinData.SpsOutput2.Value, "", 1, 1, null, null)));
            if (twinData.SpsOutput3 != null)
                elements.Add(CreateParameter("#000600a7",
                    GetPropertiesUtabFloat("actvalue_a7h", twinData.SpsOutput3.Value, "", 1, 1, null, null)));
            if (twinData.SpsOutput4 != null)
                elements.Add(CreateParameter("#000600a8",
                    GetPropertiesUtabFloat("actvalue_a8h", twinData.SpsOutput4.Value, "", 1, 1, null, null)));

            return elements;
        }

        private static string GetActData(TwinData twinData, int i)
        {
            // Chooses between the actual and the default value of list entry i by the active
            // parameter set; e.g. when ActiveParaSet is not ActValue, entry 0 gives its ValueDef.
            return twinData.ActiveParaSet == Paraset.ActValue
                ? twinData.Parameter[i].ValueAct.ToString(CultureInfo.InvariantCulture)
                : twinData.Parameter[i].ValueDef.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// key becomes the label through GetLabel; prec and groupIndex are written as plain
        /// numbers.
        /// </summary>
        private IEnumerable<XElement> GetPropertiesUtabFloat(string key, float val, string unit, uint prec, uint groupIndex, string parameterLo, string parameterHi)
        {
            // Every entry gets these six base properties in this order. The invariant culture
            // keeps "." as the decimal separator, so 49.5 is written as "49.5" on any device.
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("unit", "string", unit);
            yield return CreatePropertyElement("prec", "long", prec.ToString());
            yield return CreatePropertyElement("group_index", "long", groupIndex.ToString());
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement("value", "double", val.ToString(CultureInfo.InvariantCulture));

            // A null or empty bound skips the property rather than writing an empty scale.
            if (!string.IsNullOrEmpty(parameterLo))
                yield return CreatePropertyElement("scale_lo", "double", parameterLo);

            if (!string.IsNullOrEmpty(parameterHi))
                yield return CreatePropertyElement("scale_hi", "double", parameterHi);
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // Both containers are created when missing, so after reading, a later write emits
            // every DataFromPs and CustomOperatingData entry, including ones absent from elements.
            if (twinData.DataFromPs == null)
                twinData.DataFromPs = new DataFromPs();
            if (twinData.CustomOperatingData == null)
                twinData.CustomOperatingData = new CustomOperatingData();
            
            // Fields are read in the order the ids are written; f_soll goes into
            // CustomOperatingData even though it is written inside the DataFromPs block.
            twinData.DataFromPs.f_act_f = Get<float>(elements, "#00060049");
            twinData.DataFromPs.u_motor = Get<float>(elements, "#0006004a");
            twinData.DataFromPs.i_motor = Get<float>(elements, "#0006004b");
            twinData.DataFromPs.igbt_temp = Get<float>(elements, "#0006004c");
            twinData.DataFromPs.ud = Get<float>(elements, "#0006004d");
            twinData.CustomOperatingData.f_soll = Get<float>(elements, "#0006004e");
            twinData.DataFromPs.un = Get<float>(elements, "#00060060");
            twinData.DataFromPs.p_zk = Get<float>(elements, "#00060061");
            twinData.DataFromPs.id = Get<float>(elements, "#00060062");
            twinData.DataFromPs.epower = Get<float>(elements, "#00060064");
            twinData.DataFromPs.torque = Get<float>(elements, "#00060065");
            twinData.DataFromPs.innen_temp = Get<float>(elements, "#00060066");
            twinData.DataFromPs.f_set = Get<float>(elements, "#00060068");

            twinData.CustomOperatingData.drehzahl_u_min = Get<float>(elements, "#0006009e");
            twinData.CustomOperatingData.pid_ist = Get<float>(elements, "#0006008a");
            twinData.CustomOperatingData.pid_soll = Get<float>(elements, "#0006008b");
            twinData.CustomOperatingData.bus_sollwert = Get<float>(elements, "#000600b8");

            // The Sps values are read as nullable floats, so a null result leaves the property
            // null and the next write skips it.
            twinData.SpsInput2 = Get<float?>(elements, "#000600aa");
            twinData.SpsInput3 = Get<float?>(elements, "#000600ab");
            twinData.SpsInput4 = Get<float?>(elements, "#000600ac");

            twinData.SpsOutput2 = Get<float?>(elements, "#000600a6");
            twinData.SpsOutput3 = Get<float?>(elements, "#000600a7");
            twinData.SpsOutput4 = Get<float?>(elements, "#000600a8");
        }
    }
}
