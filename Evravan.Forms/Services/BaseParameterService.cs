/*
 * Converts between TwinData and a flat list of XML parameter elements. Each element is a parameter
 * with an id and a property-map of property entries, each entry carrying a key, a type and a
 * value. Subclasses implement both Create overloads. The write side builds elements with
 * CreateParameter, fed by the GetPropertiesFor iterators, which label each entry through the
 * language service. The read side looks parameters up by id with Get<T> or the GetXxx helpers and
 * converts the string in the property keyed "value". Absent or unparsable values become zero,
 * false, null or default rather than exceptions, except when Get<T> is asked for a type it does
 * not support.
 */
using Evravan.Forms.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public abstract class BaseParameterService : IBaseParameterService
    {
        /// <summary>
        /// These are the element and attribute names of the XML vocabulary. The write helpers and
        /// the read helpers both use them, so changing one alters the written format and what can
        /// be read back at the same time.
        /// </summary>
        private const string ParameterElementName = "parameter";

        private const string ParameterIdAttributeName = "id";

        private const string PropertyMapElementName = "property-map";

        private const string PropertyElementName = "property";

        private const string PropertyKeyAttributeName = "key";

        private const string PropertyTypeAttributeName = "type";

        private const string PropertyValueAttributeName = "value";

        /// <summary>
        /// Resolves label texts for written properties; see GetLabel.
        /// </summary>
        protected readonly ILanguageService LanguageService;

        protected BaseParameterService(ILanguageService languageService)
        {
            this.LanguageService = languageService;
        }

        /// <summary>
        /// Keeps only the characters XmlConvert.IsXmlChar accepts, so text from a file can be
        /// handed to an XmlReader. Null or empty input yields an empty string. It is public and
        /// static because DataSetService calls it before loading a document.
        /// </summary>
        public static string RemoveIllegalChars(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : new string(value.Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <summary>
        /// Builds a parameter element with an id attribute around a property-map. The properties
        /// sequence is enumerated when the XElement constructor consumes it, so the lazy property
        /// iterators run their GetLabel calls at this point.
        /// </summary>
        protected static XElement CreateParameter(string id, IEnumerable<XElement> properties)
        {
            var result = new XElement(ParameterElementName, new XElement(PropertyMapElementName, properties));
            result.SetAttributeValue(ParameterIdAttributeName, id);
            return result;
        }

        /// <summary>
        /// SetAttributeValue with a null value adds no attribute. For example, a null unit produces
        /// a property element without a value attribute, and GetString later reads that as null.
        /// </summary>
        protected static XElement CreatePropertyElement(string key, string type, string value)
        {
            var result = new XElement(PropertyElementName);
            result.SetAttributeValue(PropertyKeyAttributeName, key);
            result.SetAttributeValue(PropertyTypeAttributeName, type);
            result.SetAttributeValue(PropertyValueAttributeName, value);
            return result;
        }

        /// <summary>
        /// An empty or null key gives an empty string without any lookup. Otherwise the UI text is
        /// tried first, and any exception from GetUI falls back to GetProtocol, whose own
        /// exceptions propagate.
        /// </summary>
        protected string GetLabel(string key)
        {
            if (string.IsNullOrEmpty(key)) return string.Empty;
            try
            {
                return this.LanguageService.GetUI(key);
            }
            catch
            {
                return this.LanguageService.GetProtocol(key);
            }
        }

        /// <summary>
        /// Emits properties in the fixed order pwl_rd, unit, prec, label, value. The float is
        /// written with the invariant culture, so 1.5f becomes "1.5" on any device locale; this
        /// matches the invariant parse in GetFloat, so the value reads back unchanged.
        /// </summary>
        protected IEnumerable<XElement> GetPropertiesForNumberVal(string key, float val, string unit, uint prec)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("unit", "string", unit);
            yield return CreatePropertyElement("prec", "long", prec.ToString());
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement(PropertyValueAttributeName, "double", val.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Same shape as the number variant without unit and prec: pwl_rd, label, value.
        /// </summary>
        protected IEnumerable<XElement> GetPropertiesForSimpleString(string key, string val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement(PropertyValueAttributeName, "string", val);
        }

        /// <summary>
        /// The int and uint overloads write the same three properties, both tagged ulong; only the
        /// input type differs.
        /// </summary>
        protected IEnumerable<XElement> GetPropertiesForSimpleUlong(string key, int val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement(PropertyValueAttributeName, "ulong", val.ToString());
        }

        protected IEnumerable<XElement> GetPropertiesForSimpleUlong(string key, uint val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement(PropertyValueAttributeName, "ulong", val.ToString());
        }

        /// <summary>
        /// Booleans are written as "1" or "0", the form GetBool reads back.
        /// </summary>
        protected IEnumerable<XElement> GetPropertiesForSimpleBool(string key, bool val)
        {
            yield return CreatePropertyElement("pwl_rd", "long", "2");
            yield return CreatePropertyElement("label", "string", GetLabel(key));
            yield return CreatePropertyElement(PropertyValueAttributeName, "bool", val ? "1" : "0");
        }

        /// <summary>
        /// Write direction: returns this group's parameter elements for the given data.
        /// </summary>
        public abstract List<XElement> Create(TwinData twinData);

        /// <summary>
        /// Read direction: fills this group's part of twinData from elements read from a document.
        /// </summary>
        public abstract void Create(IList<XElement> elements, TwinData twinData);

        /// <summary>
        /// Finds the parameter with the given id and converts the text of its property keyed
        /// "value" by comparing typeof(T) against each supported type. A missing parameter yields
        /// default(T). A present parameter with a missing or unparsable value goes through the
        /// converter, so uint? gives null while uint gives 0. Any other T throws
        /// NotImplementedException.
        /// </summary>
        protected static T Get<T>(IEnumerable<XElement> elements, string id)
        {
            var element = GetParameterElementById(elements, id);
            if (element == null) return default(T);
            var valueStr = GetString(element, PropertyValueAttributeName);
            if (typeof(T) == typeof(string))
            {
                // The round trip through object lets the concrete value be returned as the generic
                // T.
                return (T)(object)valueStr;
            }
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)GetBool(valueStr);
            }
            if (typeof(T) == typeof(ushort))
            {
                return (T)(object)GetUshort(valueStr);
            }
            if (typeof(T) == typeof(byte))
            {
                return (T)(object)GetByte(valueStr);
            }
            if (typeof(T) == typeof(float))
            {
                return (T)(object)GetFloat(valueStr);
            }
            if (typeof(T) == typeof(float?))
            {
                return (T)(object)GetNullableFloat(valueStr);
            }
            if (typeof(T) == typeof(int))
            {
                return (T)(object)GetInt(valueStr);
            }
            if (typeof(T) == typeof(uint))
            {
                return (T)(object)GetUint(valueStr);
            }
            if (typeof(T) == typeof(uint?))
            {
                return (T)(object)GetNullableUint(valueStr);
            }
            if (typeof(T) == typeof(byte[]))
            {
                return (T)(object)GetByteArray(valueStr);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Parses the text as an int and returns its four bytes in machine byte order, so "1" gives
        /// 01 00 00 00 on a little-endian device. Unparsable text gives four zero bytes.
        /// </summary>
        private static byte[] GetByteArray(string stringValue)
        {
            int value;
            if (int.TryParse(stringValue, out value))
            {
                return BitConverter.GetBytes(value);
            }
            return new byte[4];
        }

        /// <summary>
        /// Returns the first parameter element whose id attribute matches, so with duplicate ids
        /// the first one wins. Elements with any other name are skipped.
        /// </summary>
        private static XElement GetParameterElementById(IEnumerable<XElement> elements, string id)
        {
            return elements.FirstOrDefault(p => p.Name == ParameterElementName && (p.Attribute(ParameterIdAttributeName)?.Value == id));
        }

        /// <summary>
        /// Prefix match on the id: "#0008" selects every parameter whose id begins with it.
        /// Elements without an id attribute are skipped.
        /// </summary>
        protected static IEnumerable<XElement> GetElementsIdStartWith(IEnumerable<XElement> elements, string idStart)
        {
            return elements.Where(p => p.Name == ParameterElementName && p.Attribute(ParameterIdAttributeName) != null && p.Attribute(ParameterIdAttributeName).Value.StartsWith(idStart));
        }

        /// <summary>
        /// attrName is the key of a property, not an XML attribute name. The method walks to
        /// property-map, takes the first property whose key attribute equals attrName, and returns
        /// that property's value attribute. Any missing step (null element, no map, no match, no
        /// value) gives null.
        /// </summary>
        protected static string GetString(XElement element, string attrName)
        {
            return element?.Element(PropertyMapElementName)?.Elements().FirstOrDefault(p => p.Name == PropertyElementName && p.Attributes().Any(a => a.Name == PropertyKeyAttributeName && a.Value == attrName))?.Attribute(PropertyValueAttributeName)?.Value;
        }

        protected static ushort GetUshort(XElement element, string attrName)
        {
            return GetUshort(GetString(element, attrName));
        }

        /// <summary>
        /// TryParse leaves result at 0 on failure, so null or unparsable text returns 0. The byte,
        /// int and uint parsers below behave the same way.
        /// </summary>
        private static ushort GetUshort(string value)
        {
            ushort result;
            ushort.TryParse(value, out result);
            return result;
        }

        protected static byte GetByte(XElement element, string attrName)
        {
            return GetByte(GetString(element, attrName));
        }

        private static byte GetByte(string value)
        {
            byte result;
            byte.TryParse(value, out result);
            return result;
        }

        protected static float GetFloat(XElement element, string attrName)
        {
            return GetFloat(GetString(element, attrName));
        }

        /// <summary>
        /// Parsed with the invariant culture, so "1.5" reads the same on every device locale;
        /// failure returns 0.
        /// </summary>
        private static float GetFloat(string value)
        {
            float result;
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// Unlike GetFloat, this keeps absent or unparsable text (null) distinct from a real 0.
        /// </summary>
        private static float? GetNullableFloat(string value)
        {
            float result;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;

            return null;
        }

        protected static bool GetBool(XElement element, string attrName)
        {
            return GetBool(GetString(element, attrName));
        }

        /// <summary>
        /// Only the exact text "1" is true; null, "0", "true" and everything else are false.
        /// </summary>
        private static bool GetBool(string value)
        {
            return value == "1";
        }

        protected static uint GetTimestamp(XElement element, string attrName)
        {
            return GetTimestamp(GetString(element, attrName));
        }

        /// <summary>
        /// Converts "h:m:s" to seconds: "01:02:03" gives 3600 + 120 + 3 = 3723. Null, empty, a part
        /// count other than three, or any non-numeric part returns 0. Minutes and seconds are not
        /// range-checked, so "0:90:0" gives 5400.
        /// </summary>
        protected static uint GetTimestamp(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;

            var parts = value.Split(':');
            if (parts.Length != 3) return 0;

            uint hours;
            uint minutes;
            uint seconds;

            if (!uint.TryParse(parts[0], out hours) || !uint.TryParse(parts[1], out minutes) || !uint.TryParse(parts[2], out seconds))
                return 0;

            return hours * 3600 + minutes * 60 + seconds;
        }

        protected static int GetInt(XElement element, string attrName)
        {
            return GetInt(GetString(element, attrName));
        }

        private static int GetInt(string value)
        {
            int result;
            int.TryParse(value, out result);
            return result;
        }

        protected static uint GetUint(XElement element, string attrName)
        {
            return GetUint(GetString(element, attrName));
        }

        private static uint GetUint(string value)
        {
            uint result;
            uint.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Nullable counterpart of GetUint: returns null when the text is absent or unparsable.
        /// </summary>
        private static uint? GetNullableUint(string value)
        {
            if (uint.TryParse(value, out var result))
                return result;

            return null;
        }
    }
}
