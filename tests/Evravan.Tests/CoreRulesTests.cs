/*
 * Checks the rules other code rests on: the IoC container's lifetimes, injection and waiters;
 * decoding of Parameter, EOLdata and TErrorL from raw bytes; the truncation extensions; and
 * LangFileDeserializerService on tab-separated language text. Each test builds its own container
 * or parser, so no state carries from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evravan.Forms;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Rules the jobs rest on: the app's IoC container, records parsed from device bytes, number
    /// truncation and the language-file parser.
    /// </summary>
    public class CoreRulesTests
    {
        public interface IThing { }
        public class Thing : IThing { }
        /// <summary>
        /// Two public constructors leave the container no single one to choose, so its registration
        /// must throw.
        /// </summary>
        public class TwoCtors : IThing
        {
            public TwoCtors() { }
            public TwoCtors(int x) { }
        }
        public class NeedsThing
        {
            public IThing Thing { get; }
            public NeedsThing(IThing thing) { Thing = thing; }
        }

        [Fact]
        public void IoC_resolves_singletons_once_transients_anew_and_injects_constructor_arguments()
        {
            var ioc = new IoC();
            ioc.RegisterSingleton<IThing, Thing>();
            ioc.RegisterType<NeedsThing, NeedsThing>();

            // The singleton is the same object on every resolve, NeedsThing is new on every
            // resolve, and its constructor argument is that singleton.
            Assert.Same(ioc.Resolve<IThing>(), ioc.Resolve<IThing>());
            var a = ioc.Resolve<NeedsThing>();
            Assert.NotSame(a, ioc.Resolve<NeedsThing>());
            Assert.Same(ioc.Resolve<IThing>(), a.Thing);
        }

        [Fact]
        public void IoC_refuses_ambiguous_constructors_transients_over_singletons_and_unknown_names()
        {
            var ioc = new IoC();
            Assert.ThrowsAny<Exception>(() => ioc.RegisterType<IThing, TwoCtors>());
            ioc.RegisterSingleton<IThing, Thing>();
            // IThing is already a singleton, so registering it again as a transient must throw.
            Assert.ThrowsAny<Exception>(() => ioc.RegisterType<IThing, Thing>());
            Assert.Throws<KeyNotFoundException>(() => ioc.Resolve(typeof(object), "NoSuchPage"));
            // NeedsThing is not registered in this container, so ResolveOrDefault gives null where
            // Resolve would throw.
            Assert.Null(ioc.ResolveOrDefault<NeedsThing>());
        }

        [Fact]
        public void IoC_waiters_get_the_registration_that_arrives_later()
        {
            var ioc = new IoC();
            object got = null, singleton = null;
            // Both subscriptions come before their registrations, so the values only come from
            // registrations made later.
            ioc.OnResolve(typeof(object), "Later").Subscribe(x => got = x);
            ioc.OnResolve(typeof(IThing)).Subscribe(x => singleton = x);
            ioc.Register(typeof(object), typeof(Thing), "Later");
            ioc.RegisterSingleton(typeof(IThing), typeof(Thing));
            Assert.IsType<Thing>(got);
            Assert.IsType<Thing>(singleton);
        }

        [Fact]
        public void Parameter_record_is_decoded_from_device_bytes_and_back()
        {
            var data = new byte[60];
            // 0x85 is 1000 0101: the low two bits (01) give index 256 + 0x34 (52) = 308; bits 2..6
            // give group 1; and 0x85 >> 2 = 33 gives the "33" of ParameterNumber, followed by the
            // group index 7 as "007".
            data[0] = 0x34; data[1] = 0x85; // index 308, group 1, ucsel 1
            // 0x0B is 001 011: the low three bits give read level 3, the next three give write
            // level 1.
            data[2] = 0x0B;                 // read level 3, write level 1
            data[3] = 7;
            // The default name starts at 4, the user name at 20 and the unit at 36; the four
            // floats at 44, 48, 52 and 56 fill 60 bytes.
            Encoding.ASCII.GetBytes("Frequency").CopyTo(data, 4);
            Encoding.ASCII.GetBytes("Hz").CopyTo(data, 36);
            BitConverter.GetBytes(1.5f).CopyTo(data, 44);
            BitConverter.GetBytes(50f).CopyTo(data, 48);
            BitConverter.GetBytes(10f).CopyTo(data, 52);
            BitConverter.GetBytes(42.5f).CopyTo(data, 56);

            var p = new Parameter(data);

            Assert.Equal(308, p.Index);
            Assert.Equal(1, p.Group);
            Assert.Equal("33.007", p.ParameterNumber);
            Assert.Equal(3, p.PwlRd);
            Assert.Equal(1, p.PwlWr);
            Assert.Equal((1.5f, 50f, 10f, 42.5f), (p.LimitLo, p.LimitHi, p.ValueDef, p.ValueAct));
            Assert.Equal(data, p.ToBytes());
            // A record one byte short is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Parameter(new byte[59]));
        }

        [Fact]
        public void Device_info_and_error_flags_are_decoded_from_their_own_bytes()
        {
            var block = new byte[35];
            // The block is read from offset 3: the hardware bytes 01 02 become "0102", and the
            // serial number starts 11 bytes further on.
            block[3] = 0x01; block[4] = 0x02; // hardware version at offset 3
            Encoding.ASCII.GetBytes("VSD2401000123").CopyTo(block, 3 + 11);

            var eol = new EOLdata(block, 3);
            var errors = new TErrorL(new byte[] { 0, 0x10, 0x20 }); // version error; pull-out

            Assert.Equal(("0102", "VSD2401000123"), (eol.hw_stand_string, eol.serial_nummer_string));
            Assert.Equal((true, false, true, false), (errors.versions_fehler, errors.ramp, errors.pull_out, errors.generic));
        }

        [Fact]
        public void Truncation_cuts_towards_zero_and_keeps_a_value_that_fits()
        {
            // Cutting goes toward zero, so -1.239 gives -1.23, not -1.24.
            Assert.Equal((1.23m, -1.23m), (1.239m.TruncateDecimalPlaces(2), (-1.239m).TruncateDecimalPlaces(2)));
            Assert.Equal((1234.0, 1.23, -1.23), (1234.1.TruncateDoublePlaces(0), 1.23.TruncateDoublePlaces(2), (-1.239).TruncateDoublePlaces(2)));
        }

        /// <summary>
        /// Gives the parser a CoreConstants instance with nothing overridden.
        /// </summary>
        private class Constants : CoreConstants
        {
        }

        [Fact]
        public void Language_file_rows_give_keys_texts_per_language_and_copied_value_lists()
        {
            // The C# "\\n" puts a backslash and an n into the text, which the parser turns into a
            // line break. The copypvalues row gives id 6 the value list of id 5, so pvalue_6_0
            // reads "Aus" with no row of its own.
            var text = "key\tid\tvalue\ten\tde\tit\tes\tru\tfr\tnl\tcn\tpt\n" +
                       "title\t\t\tHello\\nWorld\tHallo\t\t\t\t\t\t\t\n" +
                       "parameter\t12\t\tSpeed\tDrehzahl\t\t\t\t\t\t\t\n" +
                       "pvalue\t5\t0\tOff\tAus\t\t\t\t\t\t\t\n" +
                       "pvalue\t50\t0\tStop\tHalt\t\t\t\t\t\t\t\n" +
                       "pvalue\t60\t0\tRun\tLauf\t\t\t\t\t\t\t\n" +
                       "copypvalues\t6\t5\t\t\t\t\t\t\t\t\t\n";
            var parser = new LangFileDeserializerService(new Constants());

            var en = parser.ParseDeviceTexts(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))), SupportedLanguage.English);
            var de = parser.ParseDeviceTexts(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))), SupportedLanguage.German);

            Assert.Equal("Hello\nWorld", en["title"]);
            Assert.Equal("Speed", en["parameter_12"]);
            Assert.Equal("Drehzahl", de["parameter_12"]);
            Assert.Equal("Aus", de["pvalue_5_0"]);
            Assert.Equal("Aus", de["pvalue_6_0"]);
            Assert.Equal("Lauf", de["pvalue_60_0"]);
        }
    }
}
