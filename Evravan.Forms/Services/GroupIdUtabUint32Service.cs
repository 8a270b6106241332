/*
 * Writes the machine state, the error bit masks, the bus_steuerwort and bus_statuswort bytes and
 * one Sps input and output as integer value entries, and reads them back into TwinData. Nothing is
 * written unless both the current and the latched error lists exist. Each error mask comes from
 * GetError, which ORs the bit codes of all errors of one type. Reading hands each mask to
 * ErrorList.GetErrors to rebuild error objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using Xamarin.Forms.Internals;

namespace Evravan.Forms.Services
{
    public class GroupIdUtabUint32Service : BaseParameterService
    {
        public GroupIdUtabUint32Service(ILanguageService languageService)
            : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var result = new List<XElement>();
            if (twinData?.CurrentErrors == null || twinData.LatchErrors == null)
                return result;

            // MachineState is written as its underlying int value.
            result.Add(CreateParameter("#00070058",
                GetPropertiesForSimpleUlong("Statusbar_Title", (int)twinData.MachineState)));

            if (twinData.CurrentErrors != null)
            {
                // Current and latched errors each get separate masks for Appl and LE errors, four
                // entries in total.
                result.Add(CreateParameter("#0007008d",
                    GetPropertiesForSimpleUlong("ErrorPage_Title", GetCurrentApplError(twinData))));
                result.Add(CreateParameter("#00070076",
                    GetPropertiesForSimpleUlong("ErrorPage_Title", GetCurrentLeError(twinData))));
            }

            if (twinData.LatchErrors != null)
            {
                result.Add(CreateParameter("#00070075",
                    GetPropertiesForSimpleUlong("ErrorPage_Title", GetLatchApplError(twinData))));
                result.Add(CreateParameter("#00070077",
                    GetPropertiesForSimpleUlong("ErrorPage_Title", GetLatchLeError(twinData))));
            }

            if (twinData.CustomOperatingData != null)
            {
                result.Add(CreateParameter("#000700b9",
                    GetPropertiesForSimpleUlong("actvalint_b9h", twinData.CustomOperatingData.bus_steuerwort.ToInt32Safe(0))));
                result.Add(CreateParameter("#00070098",
                    GetPropertiesForSimpleUlong("actvalint_98h", twinData.CustomOperatingData.bus_statuswort.ToInt32Safe(0))));
            }

            if (twinData.SpsInput1 != null)
                result.Add(CreateParameter("#000700a9",
                    GetPropertiesForSimpleUlong("actvalint_a9h", twinData.SpsInput1.Value)));
            if (twinData.SpsOutput1 != null)
                result.Add(CreateParameter("#000700a5",
                    GetPropertiesForSimpleUlong("actvalint_a5h", twinData.SpsOutput1.Value)));

            return result;
        }

        private static uint GetCurrentApplError(TwinData twinData)
        {
            return GetError(twinData.CurrentErrors, ErrorType.Appl);
        }

        private static uint GetCurrentLeError(TwinData twinData)
        {
            return GetError(twinData.CurrentErrors, ErrorType.LE);
        }

        private static uint GetLatchApplError(TwinData twinData)
        {
            return GetError(twinData.LatchErrors, ErrorType.Appl);
        }

        private static uint GetLatchLeError(TwinData twinData)
        {
            return GetError(twinData.LatchErrors, ErrorType.LE);
        }

        /// <summary>
        /// ORs together the bit codes of all errors of one type, e.g. codes 1 and 4 give 5.
        /// </summary>
        private static uint GetError(IEnumerable<CurrentError> erros, ErrorType errorType)
        {
            ulong errorBitCode = 0;
            // Errors of other types are skipped; with none left, the mask stays 0.
            erros.Where(x => x.ErrorType == errorType).Select(x => x.BitCode).ForEach(x => errorBitCode |= x);
            // Convert.ToUInt32 throws OverflowException if the OR result needs more than 32 bits.
            return System.Convert.ToUInt32(errorBitCode);
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            twinData.MachineState = (MachineState)Get<int>(elements, "#00070058");

            // Rebuilt errors are appended to existing lists, so reading into a TwinData that
            // already holds errors keeps the old ones and can duplicate them.
            var currentErrors = twinData.CurrentErrors ?? (twinData.CurrentErrors = new List<CurrentError>());
            var latchErrors = twinData.LatchErrors ?? (twinData.LatchErrors = new List<CurrentError>());

            currentErrors.AddRange(ErrorList.GetErrors(ErrorType.Appl, Get<uint>(elements, "#0007008d")));
            currentErrors.AddRange(ErrorList.GetErrors(ErrorType.LE, Get<uint>(elements, "#00070076")));
            latchErrors.AddRange(ErrorList.GetErrors(ErrorType.Appl, Get<uint>(elements, "#00070075")));
            latchErrors.AddRange(ErrorList.GetErrors(ErrorType.LE, Get<uint>(elements, "#00070077")));

            var customData = twinData.CustomOperatingData ?? (twinData.CustomOperatingData = new CustomOperatingData());
            // The bus words are read back as byte arrays, the type CustomOperatingData stores,
            // even though they were written through an int.
            customData.bus_steuerwort = Get<byte[]>(elements, "#000700b9");
            customData.bus_statuswort = Get<byte[]>(elements, "#00070098");

            // The Sps values are read as nullable uints, so a null can be kept and then skipped on
            // the next write.
            twinData.SpsInput1 = Get<uint?>(elements, "#000700a9");
            twinData.SpsOutput1 = Get<uint?>(elements, "#000700a5");
        }
    }
}
