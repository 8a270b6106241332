/*
 * Binding converter that maps the bound value to a result through a mapping written in the
 * converter parameter, such as "true:Red;false:Green;_:Gray". Convert builds a dictionary from the
 * mapping, looks up the lowercased value text, falls back to the "_" entry, and hands the chosen
 * text to ConvertToType for the binding's target type. Any exception is logged, and the target
 * type's default is returned instead.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;

namespace Evravan.Forms.Converters
{
    public class MapConverter : IValueConverter
    {
        private ILogger _logger;
        // ReSharper disable once UnusedMember.Global
        public MapConverter(ILogger logger)
        {
            _logger = logger;
        }

        public object Convert([CanBeNull] object value, Type targetType, object parameterObj,
            [CanBeNull] CultureInfo culture = null)
        {
            // The default is set first so that every failure path below still returns null or the
            // zero value of the target type.
            object result = CreateDefault(targetType);

            try
            {
                // "::" and ";;" are swapped for placeholders before splitting, so they stand for a
                // literal colon and semicolon inside a mapping. The placeholders are turned back
                // into those characters at the end.
                var parameter = parameterObj?.ToString()?.Replace("::", @"\colon")?.Replace(";;", @"\semicolon");
                // value;;someS;;someO:::::anotherO

                var isParameterFullMatch = new Regex(@"[^;:]*:[^;:]+(,[^;:]*:[^;:]+)*");

                var fullMatch = isParameterFullMatch.Match(parameter);
                if (parameter == null && fullMatch.Success && fullMatch.Length == parameter.Length)
                    throw new InvalidOperationException($"{parameterObj} does not match {isParameterFullMatch}");

                // A null value becomes the key "null". Keys are lowercased too, so matching
                // ignores case while mapped results keep theirs.
                var valueString = value?.ToString()?.ToLowerInvariant() ?? "null";

                var dictionary = new Dictionary<string, string>();
                // A segment with exactly one colon becomes a key and its result. Any other segment
                // is stored under the empty key, which only empty value text matches. A repeated
                // key makes Add throw, which lands in the catch.
                foreach (var s in from x in parameter.Split(';') select x.Trim())
                {
                    var split = s.Trim().Split(':');
                    if (split.Length == 2)
                        dictionary.Add(split[0].ToLowerInvariant(), split[1]);
                    else
                        dictionary.Add("", split[0]);
                }

                // Example: value True with "true:1;_:0" finds "1", and value 7 falls back to "0".
                // With neither entry present, match stays null and Replace throws, so the default
                // is returned.
                string match = null;
                if (dictionary.ContainsKey(valueString))
                {
                    match = dictionary[valueString];
                }
                else if (dictionary.ContainsKey("_"))
                {
                    match = dictionary["_"];
                }

                result = ConvertToType(match.Replace(@"\colon", ":").Replace(@"\semicolon", ";"), targetType);
            }
            catch (Exception e)
            {
                IoC.Get<ILogger>().LogError(e,
                    $"Cannot convert '{value}' with mapping='{parameterObj}' to {targetType.FullName}");
            }

            return result;
        }

        public object ConvertBack([CanBeNull] object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("MapConverter cannot ConvertBack");
        }

        /// <summary>
        /// Parses mapped text for the target type. For Color, "#RRGGBB" is parsed as hex and any
        /// other text is read as a key into the application resources. Decimal numbers are written
        /// with a point, whatever the device's culture. Unlisted types receive the string unchanged.
        /// </summary>
        private object ConvertToType(string value, Type type)
        {
            if (type == typeof(Color))
            {
                if (value.StartsWith("#", StringComparison.Ordinal))
                    return Color.FromHex(value);
                // Any other text is read as a resource key; a missing or non-Color resource makes
                // this lookup and cast throw.
                return (Xamarin.Forms.Color) Application.Current.Resources[value];
            }

            if (type.IsEnum)
                return Enum.Parse(type, value);

            // Only plain numbers are accepted, giving an absolute length.
            if (type == typeof(GridLength))
                return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));

            if (type.IsValueType)
            {
                // Integer types parse with the current culture; only float and double use the
                // invariant culture. Other value types, including nullable ones, fall through and
                // get the string.
                if (type == typeof(bool)) return bool.Parse(value);
                if (type == typeof(byte)) return byte.Parse(value);
                if (type == typeof(short)) return short.Parse(value);
                if (type == typeof(ushort)) return ushort.Parse(value);
                if (type == typeof(int)) return int.Parse(value);
                if (type == typeof(uint)) return uint.Parse(value);
                if (type == typeof(long)) return long.Parse(value);
                if (type == typeof(ulong)) return ulong.Parse(value);
                if (type == typeof(float)) return float.Parse(value, CultureInfo.InvariantCulture);
                if (type == typeof(double)) return double.Parse(value, CultureInfo.InvariantCulture);
                if (type == typeof(char)) return char.Parse(value);
            }

            return value;
        }

        private static object CreateDefault(Type type)
        {
            // Returns null for no type, for reference types and for Nullable<T>, and a zeroed
            // instance such as 0 or false for other value types.
            if (type == null)
            {
                return null;
            }

            if (!type.IsValueType)
            {
                return null;
            }

            if (Nullable.GetUnderlyingType(type) != null)
                return null;

            return Activator.CreateInstance(type);
        }
    }
}
