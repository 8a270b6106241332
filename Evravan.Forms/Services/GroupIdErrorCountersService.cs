/*
 * Handles the error-counter group by emitting no parameters and reading nothing back, so both
 * Create overloads leave TwinData untouched.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdErrorCountersService : BaseParameterService
    {
        public GroupIdErrorCountersService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            return new List<XElement>();
        }

        /// <summary>
        /// Yields a fixed value/count pair, both "0"; the parameter argument is not read.
        /// </summary>
        private IEnumerable<XElement> GetProperties(object parameter)
        {
            yield return CreatePropertyElement("value", "ulong", "0");
            yield return CreatePropertyElement("count", "uint16", "0");
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
        }
    }
}
