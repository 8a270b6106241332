/*
 * Writes the application board type as one integer entry under a fixed id and reads it back by
 * casting the stored int to ApplType; a null twinData gives an empty list.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    // ReSharper disable once InconsistentNaming
    public class GroupIdUtabUint8Service : BaseParameterService
    {
        public GroupIdUtabUint8Service(ILanguageService languageService)
            : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            if (twinData == null)
                return new List<XElement>();

            return new List<XElement>
            {
                CreateParameter("#001400b3",
                    GetPropertiesApplType((int)twinData.ApplType))
            };
        }

        private static IEnumerable<XElement> GetPropertiesApplType(int type)
        {
            yield return CreatePropertyElement("label", "string", "Application board type");
            yield return CreatePropertyElement("value", "ulong", type.ToString());
            // The timestamp is written as "0", and the reader does not read it back.
            yield return CreatePropertyElement("timestamp", "uint64", "0");
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
            // The int is cast without checking, so an undefined number still becomes an ApplType
            // value.
            twinData.ApplType = (ApplType)Get<int>(elements, "#001400b3");
        }
    }
}
