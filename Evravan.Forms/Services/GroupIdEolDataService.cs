/*
 * Converts the end-of-line data section of a TwinData into string parameters under "#0005…" ids
 * and reads them back. Writing produces nothing when twinData or its EOL section is null. Reading
 * creates the section when it is absent and assigns each string field from the parameter with the
 * matching id. Each field is paired with one id and one label key, and both overloads use the same
 * pairs.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Converters;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdEolDataService : BaseParameterService
    {
        public GroupIdEolDataService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            var parameters = new List<XElement>();

            // The null-conditional covers a null twinData as well as a missing section, and in
            // both cases an empty list is returned rather than an exception.
            if (twinData?.EOLdata == null)
                return parameters;

            parameters.Add(CreateParameter("#00050001", GetPropertiesForSimpleString("eoldata_1h", twinData.EOLdata.hw_stand_string)));
            parameters.Add(CreateParameter("#00050002", GetPropertiesForSimpleString("eoldata_2h", twinData.EOLdata.sw_stand_string)));
            parameters.Add(CreateParameter("#00050003", GetPropertiesForSimpleString("eoldata_3h", twinData.EOLdata.para_stand_string)));
            parameters.Add(CreateParameter("#00050004", GetPropertiesForSimpleString("eoldata_4h", twinData.EOLdata.cdb_art_index_string)));
            parameters.Add(CreateParameter("#00050005", GetPropertiesForSimpleString("eoldata_5h", twinData.EOLdata.artikel_nummer_string)));
            parameters.Add(CreateParameter("#00050006", GetPropertiesForSimpleString("eoldata_6h", twinData.EOLdata.serial_nummer_string)));
            // The id "#0005000c" breaks the numeric sequence of its neighbours, and "#00050007" is
            // not used. The read overload uses the same id for this field, so the two overloads
            // stay consistent.
            parameters.Add(CreateParameter("#0005000c", GetPropertiesForSimpleString("eoldata_ch", twinData.EOLdata.inveor_variante_string)));
            parameters.Add(CreateParameter("#00050008", GetPropertiesForSimpleString("eoldata_8h", twinData.EOLdata.dauerlauf_min_string)));
            parameters.Add(CreateParameter("#00050009", GetPropertiesForSimpleString("eoldata_9h", twinData.EOLdata.io_byte_string)));

            return parameters;
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // Unlike the write path, twinData itself is dereferenced here, so callers must pass a
            // non-null instance.
            var eolData = twinData.EOLdata ?? (twinData.EOLdata = new EOLdata());

            eolData.hw_stand_string = Get<string>(elements, "#00050001");
            eolData.sw_stand_string = Get<string>(elements, "#00050002");
            eolData.para_stand_string = Get<string>(elements, "#00050003");
            eolData.cdb_art_index_string = Get<string>(elements, "#00050004");
            eolData.artikel_nummer_string = Get<string>(elements, "#00050005");
            eolData.serial_nummer_string = Get<string>(elements, "#00050006");
            eolData.inveor_variante_string = Get<string>(elements, "#0005000c");
            eolData.dauerlauf_min_string = Get<string>(elements, "#00050008");
            eolData.io_byte_string = Get<string>(elements, "#00050009");
        }
    }
}
