/*
 * A parameter service whose two Create overrides do nothing, whatever the twin data: the list form
 * returns a new empty list, and the other form leaves the given elements unchanged.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdVoltMeasureService : BaseParameterService
    {
        public GroupIdVoltMeasureService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            return new List<XElement>();
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
        }
    }
}
