/*
 * Writes the three software version strings of VersionSW as plain string entries under consecutive
 * ids and restores them on read. Nothing is written when twinData or VersionSW is null, while
 * reading creates VersionSW if it is missing.
 */
using System.Collections.Generic;
using Evravan.Forms.Utils;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public class GroupIdVersionsService : BaseParameterService
    {
        public GroupIdVersionsService(ILanguageService languageService) 
            : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var result = new List<XElement>();

            if (twinData?.VersionSW == null)
                return result;

            result.Add(CreateParameter("#000c0001",
                GetPropertiesForSimpleString("version_1h", twinData.VersionSW.appl_aktuelle_applikationsversion_string)));
            result.Add(CreateParameter("#000c0002",
                GetPropertiesForSimpleString("version_2h", twinData.VersionSW.openpcs_aktuelle_openpcsversion_string)));
            result.Add(CreateParameter("#000c0003",
                GetPropertiesForSimpleString("version_3h", twinData.VersionSW.entwicklungsversion_string)));

            return result;
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            var v = twinData.VersionSW ?? (twinData.VersionSW = new Models.VersionSW());
            // All three strings are overwritten with whatever Get returns for each id.
            v.appl_aktuelle_applikationsversion_string = Get<string>(elements, "#000c0001");
            v.openpcs_aktuelle_openpcsversion_string = Get<string>(elements, "#000c0002");
            v.entwicklungsversion_string = Get<string>(elements, "#000c0003");
        }
    }
}
