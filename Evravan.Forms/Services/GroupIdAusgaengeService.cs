/*
 * Maps the five output flags of TwinData.Outputs to parameters #00080001 to #00080005 and back.
 * Writing emits one bool parameter per flag, labelled by the given keys. Reading sets each flag
 * from the parameter with the same id, so a missing parameter sets its flag to false. Ids must
 * stay identical in both methods for a written file to read back correctly.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public class GroupIdAusgaengeService : BaseParameterService
    {
        public GroupIdAusgaengeService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var result = new List<XElement>();

            // A null twinData or Outputs contributes no parameters rather than a set of false
            // flags.
            if (twinData?.Outputs == null) return result;

            result.Add(CreateParameter("#00080001", GetPropertiesForSimpleBool("input_7h", twinData.Outputs.Dig_Out1)));
            result.Add(CreateParameter("#00080002", GetPropertiesForSimpleBool("input_8h", twinData.Outputs.Dig_Out2)));
            result.Add(CreateParameter("#00080003", GetPropertiesForSimpleBool("output_3h", twinData.Outputs.Relais1)));
            result.Add(CreateParameter("#00080004", GetPropertiesForSimpleBool("output_4h", twinData.Outputs.Relais2)));
            result.Add(CreateParameter("#00080005", GetPropertiesForSimpleBool("output_5h", twinData.Outputs.VirtOut1)));

            return result;
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // Reuses the existing Outputs or assigns a new one to twinData; twinData itself must
            // not be null.
            var output = twinData.Outputs ?? (twinData.Outputs = new Outputs());
            output.Dig_Out1 = Get<bool>(elements, "#00080001");
            output.Dig_Out2 = Get<bool>(elements, "#00080002");
            output.Relais1 = Get<bool>(elements, "#00080003");
            output.Relais2 = Get<bool>(elements, "#00080004");
            output.VirtOut1 = Get<bool>(elements, "#00080005");
        }
    }
}
