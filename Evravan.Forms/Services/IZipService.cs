/*
 * Asynchronously zips a stream into an archive entry with the given name and unzips that entry
 * back out.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IZipService
    {
        Task<Stream> Zip(Stream stream, string entryName);
        Task<Stream> Unzip(Stream stream, string entryName);
    }
}
