using System;
using System.Globalization;
using System.Linq;
using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Validates the text typed into a parameter's input popup. Numbers are read in the current
    /// culture. A parameter whose unit starts with "ipv4" takes a dotted address instead, stored in
    /// the bytes of the float, e.g. "192.168.0.1" gives the bit pattern 0xC0A80001.
    /// </summary>
    public class InputValidation : IInputValidation
    {
        private readonly bool _isIpv4;

        public InputValidation(Parameter parameter)
        {
            _isIpv4 = parameter.PhyUnit.StartsWith("ipv4");
        }

        /// <inheritdoc />
        public float ParseAndValidate(Parameter parameter, string s)
        {
            // The address range is given by its bytes, so the parameter's limits do not apply.
            if (_isIpv4)
                return ParseIpv4(s);

            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
                throw new InputException($"'{s}' is not a number.", isNotParseable: true);
            if (value > parameter.LimitHi)
                throw new InputException($"{value} is above {parameter.LimitHi}.", isValueTooHigh: true);
            if (value < parameter.LimitLo)
                throw new InputException($"{value} is below {parameter.LimitLo}.", isValueTooLow: true);

            return value;
        }

        /// <summary>
        /// A number may hold digits and the culture's decimal separator, group separator and
        /// negative sign; an IPv4 address only digits and dots.
        /// </summary>
        public bool ContainsInvalidChars(string s)
        {
            var numberFormat = NumberFormatInfo.CurrentInfo;
            var rest = _isIpv4
                ? s.Replace(".", "")
                : s.Replace(numberFormat.NumberDecimalSeparator, "")
                    .Replace(numberFormat.NumberGroupSeparator, "")
                    .Replace(numberFormat.NegativeSign, "");

            return rest.Any(c => c < '0' || c > '9');
        }

        /// <summary>
        /// Removes the culture's group separators, e.g. "1.234,5" becomes "1234,5" in German. An
        /// IPv4 address is left as it is, because its dots are the German group separator.
        /// </summary>
        public string TransformToCultureDependent(string s)
        {
            return _isIpv4 ? s : s.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "");
        }

        /// <summary>
        /// The first octet goes into the float's most significant byte, matching how the parameter
        /// view shows the address (the float's bytes in reverse order).
        /// </summary>
        private static float ParseIpv4(string s)
        {
            var octets = s.Split('.');
            var bytes = new byte[4];
            if (octets.Length != bytes.Length)
                throw new InputException($"'{s}' is not an IPv4 address.", isNotParseable: true);

            for (var i = 0; i < octets.Length; i++)
            {
                if (!byte.TryParse(octets[i], NumberStyles.None, CultureInfo.InvariantCulture, out bytes[bytes.Length - 1 - i]))
                    throw new InputException($"'{s}' is not an IPv4 address.", isNotParseable: true);
            }

            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
