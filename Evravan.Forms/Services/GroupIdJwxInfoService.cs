/*
 * Handles the Jwx info group by producing no parameters on write and reading nothing back, so both
 * Create overloads leave TwinData unchanged.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    public class GroupIdJwxInfoService : BaseParameterService
    {
        public GroupIdJwxInfoService(ILanguageService languageService) : base(languageService)
        {
        }

        public override List<XElement> Create(TwinData twinData)
        {
            return new List<XElement>();
        }

        /// <summary>
        /// Yields a fixed user level of 2 and a value of 0; the parameter argument is not read.
        /// </summary>
        private IEnumerable<XElement> GetProperties(object parameter)
        {
            yield return CreatePropertyElement("pwl_user", "long", "2");
            yield return CreatePropertyElement("value", "long", "0");
        }

        public override void Create(IList<XElement> elements, TwinData twinData)
        {
        }
    }
}
