/*
 * A single asynchronous entry point that takes a file stream together with its name.
 */
using System.IO;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IInveorFileHelperService
    {
        Task HandleInveorFile(Stream stream, string name);
    }
}
