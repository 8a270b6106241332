/*
 * Round-trip tests for the record file format. CreateStream turns TwinData into a stream that
 * starts with a header, and ReadStream turns it back. CreateFileService builds the service from
 * real data set, zip, scramble and header services, and CreateTwin gives a twin that fills every
 * part a record holds. The last test corrupts a valid record in several ways and expects each one
 * to be refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Data record files: TwinData → XML → zip → scramble → header and back.
    /// </summary>
    public class DataRecordTests
    {

        /// <summary>
        /// Joined as CoreSetup registers them.
        /// </summary>
        private static InveorFileService CreateFileService()
        {
            // One KeyTexts instance is shared by the parameter helper and the data set service.
            var texts = new KeyTexts();
            var dataSet = new DataSetService(NullLogger.Instance, new ObriTiaParameterHelperService(texts), texts);
            return new InveorFileService(dataSet, new ZipService(), new ScrambleService(), new HeaderService());
        }

        /// <summary>
        /// Filled with EOL data, operating data, two parameters, one error history entry and one
        /// latched error, so every part of the record is written and read.
        /// </summary>
        private static TwinData CreateTwin() => new TwinData
        {
            ApplType = ApplType.ALPHA,
            MachineState = MachineState.betrieb,
            CurrentErrors = new List<CurrentError>(),
            LatchErrors = ErrorList.GetErrors(ErrorType.LE, 0x80000000).ToList(),
            EOLdata = new EOLdata
            {
                hw_stand_string = "0102", sw_stand_string = "03.04", para_stand_string = "05.06",
                cdb_art_index_string = "07", artikel_nummer_string = "08 090A 0B",
                serial_nummer_string = "SN-4711", inveor_variante_string = "M", dauerlauf_min_string = "0030",
                io_byte_string = "01"
            },
            OperatingData = new OperatingData
            {
                netz_betriebs_zeit = 7384, betriebs_zeit = 3600, power_on_zyklen = 12,
                igbt_temp_mittel = 41.5f, i_motor_peak_mittel = 3.25f, energie_elektr_gesamt = 1234.5f, leistungsklasse = 2200f
            },
            Parameter = new List<Parameter>
            {
                new Parameter { Index = 1, Group = 1, GroupIndex = 7, PwlRd = 1, PwlWr = 2, Status = 1, DefName = "Fmax", UsrName = "Max. frequency", PhyUnit = "Hz", LimitLo = 0, LimitHi = 400, ValueDef = 50, ValueAct = 62.5f },
                new Parameter { Index = 257, Group = 9, Ucsel = 1, GroupIndex = 1, PwlRd = 3, PwlWr = 3, DefName = "de", UsrName = "en", PhyUnit = "", LimitLo = 0, LimitHi = 10, ValueDef = 1, ValueAct = 2 }
            },
            ErrorInfo = new List<ErrorInfo>
            {
                new ErrorInfo { fehlercode = 17, time_stamp = 99, igbt_temp = 55.5f, f_soll = 50, u_zk = 560, i_motor = 4.2f }
            }
        };

        [Fact]
        public async Task Data_record_round_trip_gives_the_same_twin_data()
        {
            var files = CreateFileService();
            var written = CreateTwin();

            TwinData read;
            using (var stream = await files.CreateStream(written))
            {
                // The header must carry WriteMask before the rest of the stream is read.
                Assert.Equal(InveorFileService.WriteMask, new HeaderService().GetMaskFromHeader(stream));
                read = await files.ReadStream(stream);
            }

            Assert.Equal(written.ApplType, read.ApplType);
            Assert.Equal(written.MachineState, read.MachineState);
            Assert.Equivalent(written.EOLdata, read.EOLdata);
            Assert.Equivalent(written.OperatingData, read.OperatingData);
            Assert.Equivalent(written.ErrorInfo, read.ErrorInfo);
            // On reading, the latched error list holds error 63 and nothing else.
            Assert.Equal(new uint[] { 63 }, read.LatchErrors.Select(e => e.ErrorNr));
            // Parameters are compared as tuples of the fields a record stores, because the read
            // objects are different instances.
            Assert.Equal(
                written.Parameter.Select(p => (p.Index, p.Group, p.Ucsel, p.GroupIndex, p.PwlRd, p.PwlWr, p.Status, p.DefName, p.UsrName, p.PhyUnit, p.LimitLo, p.LimitHi, p.ValueDef, p.ValueAct)),
                read.Parameter.Select(p => (p.Index, p.Group, p.Ucsel, p.GroupIndex, p.PwlRd, p.PwlWr, p.Status, p.DefName, p.UsrName, p.PhyUnit, p.LimitLo, p.LimitHi, p.ValueDef, p.ValueAct)));
            // Trailing NULs of a serial number are dropped from the file name.
            Assert.Equal("SN-4711", files.Filename("SN-4711\0\0"));
        }

        [Fact]
        public async Task Live_readings_are_written_without_custom_operating_data()
        {
            var twin = CreateTwin();
            // Live readings and 327 parameters indexed 0 to 326 must still write a record; only a
            // non-empty stream is checked.
            twin.DataFromPs = new DataFromPs { f_act_f = 42f };
            twin.Parameter = Enumerable.Range(0, 327).Select(i => new Parameter { Index = (ushort)i }).ToList();

            using (var stream = await CreateFileService().CreateStream(twin))
                Assert.True(stream.Length > 0);
        }

        [Fact]
        public async Task Stream_with_a_broken_or_missing_header_is_refused()
        {
            var files = CreateFileService();
            byte[] record;
            using (var stream = await files.CreateStream(CreateTwin()))
                record = ((MemoryStream)stream).ToArray();

            // Flips every bit of the first byte.
            var wrongMagic = (byte[])record.Clone();
            wrongMagic[0] ^= 0xFF;
            var wrongMaskCheck = (byte[])record.Clone();
            // Flips the lowest bit of byte 6, so the mask no longer matches its check.
            wrongMaskCheck[6] ^= 0x01;
            var truncated = record.Take(record.Length - 1).ToArray();
            // Strips the header so the data starts at byte 0.
            var noHeader = record.Skip(HeaderService.HeaderLength).ToArray();

            // All five streams, including a bare three-byte one, must raise InvalidDataException
            // rather than give partial data.
            foreach (var broken in new[] { wrongMagic, wrongMaskCheck, truncated, noHeader, new byte[3] })
                await Assert.ThrowsAsync<InvalidDataException>(async () => await files.ReadStream(new MemoryStream(broken)));
        }
    }
}
