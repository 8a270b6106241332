/*
 * Converts the drive parameter list of a TwinData to XML parameter elements and back.
 * Create(TwinData) turns each Parameter into one element whose id joins the parameter group id and
 * the parameter index, with one property element per field. Create(elements, twinData) picks the
 * elements whose id starts with "#0002" and rebuilds Parameter objects from their properties.
 * Units starting with "ipv4" are stored as the unsigned 32-bit integer that shares the float's
 * bits, and GetParameterValue undoes that when reading. The injected helper decides which
 * parameters are drop-downs and supplies their item strings.
 */
using Evravan.Forms.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Xml.Linq;
using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    public class GroupIdParametersService : BaseParameterService
    {
        /// <summary>
        /// Property keys shared by both directions: the writer emits these names and the reader
        /// looks them up, so after renaming a key, elements written with the old name are no longer
        /// found.
        /// </summary>
        private const string ValueTablePropKey = "value_table";
        private const string LabelPropKey = "label";
        private const string UnitPropKey = "unit";
        private const string GroupPropKey = "group";
        private const string IndexPropKey = "index";
        private const string GroupIndexPropKey = "group_index";
        private const string UcselPropKey = "ucsel";
        private const string PwlRdPropKey = "pwl_rd";
        private const string PwlWrPropKey = "pwl_wr";
        private const string StatusPropKey = "status";
        private const string DefNamePropKey = "def_name";
        private const string UsrNamePropKey = "usr_name";
        private const string ValuePropKey = "value";
        private const string LimitLoPropKey = "limit_lo";
        private const string LimitHiPropKey = "limit_hi";
        private const string Value2PropKey = "value_2";
        private const string FilterGroupPropKey = "filter_group";
        private const string InveorIdPropKey = "inveor_id";
        private const string HelptextPropKey = "helptext";

        /// <summary>
        /// Decides whether an index is a drop-down and yields its item strings for value_table.
        /// </summary>
        private readonly IParameterHelperService _parameterHelperService;

        public GroupIdParametersService(IParameterHelperService parameterHelperService, ILanguageService languageService)
            : base(languageService)
        {
            _parameterHelperService = parameterHelperService;
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameterElements = new List<XElement>();

            // A null twinData or a null parameter list gives an empty list rather than an
            // exception.
            if (twinData?.Parameter == null)
                return parameterElements;

            foreach (var parameter in twinData.Parameter)
            {
                parameterElements.Add(CreateParameter(GetIdForGroupIdParameter(parameter), GetProperties(parameter)));
            }

            return parameterElements;
        }

        private IEnumerable<XElement> GetProperties(Models.Parameter parameter)
        {
            // value_table is emitted first, and only for drop-down indexes; other parameters have
            // no such property.
            if (_parameterHelperService.IsDropDownParameter(parameter.Index))
            {
                yield return CreatePropertyElement(ValueTablePropKey, "string", GetValueTable(parameter));
            }

            // The cleaned name is kept in a variable because helptext reuses it.
            var parameterName = RemoveIllegalChars(LanguageService.GetParamterName(parameter));
            yield return CreatePropertyElement(LabelPropKey, "string", parameterName);
            yield return CreatePropertyElement(UnitPropKey, "string", RemoveIllegalChars(parameter.PhyUnit));
            yield return CreatePropertyElement(GroupPropKey, "ulong", parameter.Group.ToString());
            yield return CreatePropertyElement(IndexPropKey, "ulong", parameter.Index.ToString());
            yield return CreatePropertyElement(GroupIndexPropKey, "long", parameter.GroupIndex.ToString());
            yield return CreatePropertyElement(UcselPropKey, "ulong", parameter.Ucsel.ToString());
            yield return CreatePropertyElement(PwlRdPropKey, "long", parameter.PwlRd.ToString());
            yield return CreatePropertyElement(PwlWrPropKey, "long", parameter.PwlWr.ToString());
            yield return CreatePropertyElement(StatusPropKey, "long", parameter.Status.ToString());
            yield return CreatePropertyElement(DefNamePropKey, "string", RemoveIllegalChars(parameter.DefName));
            yield return CreatePropertyElement(UsrNamePropKey, "string", RemoveIllegalChars(parameter.UsrName));
            // value carries the actual value and value_2 the default; the reader maps them back to
            // ValueAct and ValueDef.
            yield return CreatePropertyElement(ValuePropKey, "double", GetValue(parameter, parameter.ValueAct));
            yield return CreatePropertyElement(Value2PropKey, "double", GetValue(parameter, parameter.ValueDef));
            yield return CreatePropertyElement(LimitHiPropKey, "double", GetLimitHi(parameter, parameter.LimitHi));
            yield return CreatePropertyElement(LimitLoPropKey, "double", GetLimitLo(parameter, parameter.LimitLo));
            yield return CreatePropertyElement(FilterGroupPropKey, "long", parameter.GroupNumber.ToString());
            // Both ids keep a leading space, e.g. parameter number 101 with label Speed gives "
            // 101" and " 101 Speed".
            yield return CreatePropertyElement(InveorIdPropKey, "string", " " + parameter.ParameterNumber);
            yield return CreatePropertyElement(HelptextPropKey, "string", " " + parameter.ParameterNumber + " " + parameterName);
        }

        private string GetValueTable(Models.Parameter parameter)
        {
            var itemList = new List<string>();

            // Items are requested with the limits cast to int and the index. Empty items and a
            // lone backslash are dropped, "\-" becomes "-", and the character right after the
            // first colon is cut, so "0: Off" becomes "0:Off". With no colon, IndexOf gives -1, so
            // the first character is cut instead.
            _parameterHelperService.GetDropDownItemStrings((int)parameter.LimitLo, (int)parameter.LimitHi, parameter.Index)
                .Where(item => !string.IsNullOrEmpty(item.Item1) && item.Item1 != @"\")
                .Select(item => (item.Item1.Replace("\\-", "-"), item.Item2))
                .Select(item => item.Item1.Remove(item.Item1.IndexOf(":", StringComparison.InvariantCulture) + 1, 1) ?? "")
                .Subscribe(itemString => itemList.Add(itemString));

            // Only items emitted before Subscribe returns are in itemList when it is joined; two
            // items give e.g. "0:Off,1:On".
            return string.Join(",", itemList);
        }

        private static string GetValue(Models.Parameter parameter, float value)
        {
            if (!string.IsNullOrEmpty(parameter.PhyUnit) && parameter.PhyUnit.StartsWith("ipv4"))
                return GetIpv4Value(value);

            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reinterprets the float's four bytes as a uint instead of converting the number, so float
        /// 1.0 (bits 0x3F800000) is written as 1065353216.
        /// </summary>
        private static string GetIpv4Value(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            return BitConverter.ToUInt32(bytes, 0).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For ipv4 units the stored limit is ignored and the top of the uint range, 4294967295, is
        /// used; GetLimitLo likewise gives 0.
        /// </summary>
        private static string GetLimitHi(Models.Parameter parameter, float value)
        {
            if (!string.IsNullOrEmpty(parameter.PhyUnit) && parameter.PhyUnit.StartsWith("ipv4"))
                return uint.MaxValue.ToString();

            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetLimitLo(Models.Parameter parameter, float value)
        {
            if (!string.IsNullOrEmpty(parameter.PhyUnit) && parameter.PhyUnit.StartsWith("ipv4"))
                return uint.MinValue.ToString();

            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetIdForGroupIdParameter(Models.Parameter parameter)
        {
            // Both parts are four lowercase hex digits, so index 300 gives "012c" after the group
            // part.
            return $"#{(int)GroupID.GROUP_ID_PARAMETER:x4}{parameter.Index:x4}";
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // Read parameters are appended to any existing list, so reading the same elements
            // twice adds them twice.
            var parameters = twinData.Parameter ?? (twinData.Parameter = new List<Models.Parameter>());

            // Only these fields are restored; label, value_table, filter_group, inveor_id and
            // helptext are written but not read back.
            parameters.AddRange(
                GetElementsIdStartWith(elements, "#0002").Select(element =>
                    new Models.Parameter
                    {
                        Index = GetUshort(element, IndexPropKey),
                        GroupIndex = GetByte(element, GroupIndexPropKey),
                        ValueAct = GetParameterValue(element, ValuePropKey),
                        LimitHi = GetParameterValue(element, LimitHiPropKey),
                        LimitLo = GetParameterValue(element, LimitLoPropKey),
                        ValueDef = GetParameterValue(element, Value2PropKey),
                        PhyUnit = GetString(element, UnitPropKey),
                        Ucsel = GetUshort(element, UcselPropKey),
                        DefName = GetString(element, DefNamePropKey),
                        Group = GetUshort(element, GroupPropKey),
                        PwlWr = GetByte(element, PwlWrPropKey),
                        Status = GetByte(element, StatusPropKey),
                        PwlRd = GetByte(element, PwlRdPropKey),
                        UsrName = GetString(element, UsrNamePropKey)
                    }));
        }

        private static float GetParameterValue(XElement element, string attrName)
        {
            // The unit is read from the same element on each call, so an ipv4 value is decoded
            // from its uint form. Copying the uint's bytes into a float restores the exact bits
            // that GetIpv4Value wrote.
            var unit = GetString(element, UnitPropKey);
            if (!string.IsNullOrEmpty(unit) && unit.StartsWith("ipv4"))
            {
                var uintValue = GetUint(element, attrName);
                var bytes = BitConverter.GetBytes(uintValue);
                return BitConverter.ToSingle(bytes, 0);
            }

            return GetFloat(element, attrName);
        }
    }
}
