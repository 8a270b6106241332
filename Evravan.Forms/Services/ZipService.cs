using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Packs a stream into a zip archive holding one named entry, and takes that entry out again.
    /// Both methods read the input from its current position and leave it open; the result is a new
    /// MemoryStream at position 0 that the caller owns.
    /// </summary>
    public class ZipService : IZipService
    {
        public async Task<Stream> Zip(Stream stream, string entryName)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            CheckEntryName(entryName);

            var result = new MemoryStream();
            // The entry stream is closed before the archive, and the archive writes its central
            // directory into result when it is disposed; leaveOpen keeps result usable afterwards.
            using (var archive = new ZipArchive(result, ZipArchiveMode.Create, leaveOpen: true))
            using (var entryStream = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open())
            {
                await stream.CopyToAsync(entryStream).ConfigureAwait(false);
            }

            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        /// <summary>
        /// Throws InvalidDataException when the input is no zip archive or has no entry of that
        /// name.
        /// </summary>
        public async Task<Stream> Unzip(Stream stream, string entryName)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            CheckEntryName(entryName);

            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true))
            {
                var entry = archive.GetEntry(entryName)
                            ?? throw new InvalidDataException($"The zip archive has no entry '{entryName}'.");

                var result = new MemoryStream();
                using (var entryStream = entry.Open())
                {
                    await entryStream.CopyToAsync(result).ConfigureAwait(false);
                }

                result.Seek(0, SeekOrigin.Begin);
                return result;
            }
        }

        private static void CheckEntryName(string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
                throw new ArgumentException("A zip entry name is needed.", nameof(entryName));
        }
    }
}
