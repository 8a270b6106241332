/*
 * Turns TwinData into XML elements, either returning a new list or working on a list the caller
 * passes in.
 */
using Evravan.Forms.Utils;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public interface IBaseParameterService
    {
        List<XElement> Create(TwinData twinData);
        void Create(IList<XElement> elements, TwinData twinData);
    }
}
