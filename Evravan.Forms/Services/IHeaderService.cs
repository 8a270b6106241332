/*
 * Adds a header carrying a ScrambleMask to a stream, strips the header again, and reads the mask
 * back out of a header.
 */
using System.IO;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IHeaderService
    {
        Task<Stream> AddHeader(Stream inStream, ScrambleMask mask);
        Task<HeaderService.RemoveHeaderStream> RemoveHeader(Stream inStream);
        ScrambleMask GetMaskFromHeader(Stream stream);
    }
}
