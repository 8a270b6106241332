/*
 * Checks the input validation that InputValidationFactory creates for a parameter. The tests cover
 * parsing under German number formatting, range refusals and their kind, allowed characters, and
 * the IPv4 variant chosen by an "ipv4" unit. The constructor switches the current culture before
 * creating the validation, and Dispose restores it. xUnit calls both around each test, so every
 * test runs in de-DE.
 */
using System;
using System.Globalization;
using System.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// The popup's input validation, in German, where "." groups thousands and "," is the
    /// decimal separator.
    /// </summary>
    public class InputValidationTests : IDisposable
    {
        /// <summary>
        /// Captured in the field initializer, which runs before the constructor body changes the
        /// culture.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// The unit is NUL-padded to a fixed length; the accepted range is 1 to 2000 Hz.
        /// </summary>
        private readonly Parameter _parameter = new Parameter { PhyUnit = "Hz\0\0\0\0\0\0", LimitLo = 1, LimitHi = 2000 };
        private readonly IInputValidation _validation;

        public InputValidationTests()
        {
            // Set before the factory runs, and it stays in place for the whole test.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            _validation = new InputValidationFactory().Create(_parameter);
        }

        public void Dispose()
        {
            // Puts back the culture that was current before this test, so it does not leak into
            // later tests.
            CultureInfo.CurrentCulture = _culture;
        }

        [Fact]
        public void Good_value_is_read_in_the_current_culture_without_thousand_separators()
        {
            // "1.234,5" loses its grouping dot and becomes "1234,5", which de-DE parses as 1234.5.
            var text = _validation.TransformToCultureDependent("1.234,5");

            Assert.Equal(1234.5f, _validation.ParseAndValidate(_parameter, text));
        }

        /// <summary>
        /// Each row raises exactly one flag. 2000,5 is above the limit of 2000, so it is too high.
        /// 0,5 and 0 are below 1, so they are too low. "12-3" and an empty text cannot be parsed at
        /// all.
        /// </summary>
        [Theory]
        [InlineData("2000,5", false, true, false)]
        [InlineData("0,5", false, false, true)]
        [InlineData("0", false, false, true)] // an emptied field reaches validation as "0"
        [InlineData("12-3", true, false, false)]
        [InlineData("", true, false, false)]
        public void Out_of_range_and_non_numbers_are_refused_with_their_kind(string text, bool isNotParseable, bool isTooHigh, bool isTooLow)
        {
            // A refused value is reported as an InputException whose flags give the kind of
            // refusal.
            var e = Assert.Throws<InputException>(() => _validation.ParseAndValidate(_parameter, text));

            Assert.Equal((isNotParseable, isTooHigh, isTooLow), (e.IsNotParseable, e.IsValueTooHigh, e.IsValueTooLow));
        }

        /// <summary>
        /// A minus sign, the "." grouping sign and the "," decimal sign are allowed; letters, an
        /// exponent "e" and spaces are not.
        /// </summary>
        [Theory]
        [InlineData("-1.234,5", false)]
        [InlineData("12a", true)]
        [InlineData("1e3", true)]
        [InlineData("1 2", true)]
        public void Number_field_holds_only_digits_and_the_cultures_signs(string text, bool invalid)
        {
            Assert.Equal(invalid, _validation.ContainsInvalidChars(text));
        }

        /// <summary>
        /// The four octets are packed into the float's bytes; reversed from BitConverter's order,
        /// they read 192, 168, 0, 1. Even with limits of 0 and 1, the address must not be refused
        /// as out of range.
        /// </summary>
        [Fact]
        public void Ipv4_address_is_stored_in_the_float_bytes_as_the_parameter_view_reads_them()
        {
            var ip = new Parameter { PhyUnit = "ipv4\0\0\0\0", LimitLo = 0, LimitHi = 1 };
            var validation = new InputValidationFactory().Create(ip);

            var text = validation.TransformToCultureDependent("192.168.0.1");
            var value = validation.ParseAndValidate(ip, text);

            Assert.False(validation.ContainsInvalidChars(text));
            Assert.Equal("192.168.0.1", string.Join(".", BitConverter.GetBytes(value).Reverse()));
            // An octet of 256 does not fit in a byte, so it is refused as not parseable rather
            // than as too high.
            Assert.True(Assert.Throws<InputException>(() => validation.ParseAndValidate(ip, "192.168.0.256")).IsNotParseable);
        }
    }
}
