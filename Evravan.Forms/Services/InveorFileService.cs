using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Writes and reads data records (the saved .vsdplus files and the demo dump).
    /// Writing: DataSetService XML (UTF-16) → zip with the one entry ZipEntryName → scrambled with
    /// WriteMask → header recording WriteMask. Reading is the reverse and takes the mask from the
    /// header. Both observables are cold: the work runs on each subscription, on the subscribing
    /// thread, and ends with one value.
    /// </summary>
    public class InveorFileService : IInveorFileService
    {
        /// <summary>
        /// Name of the XML entry inside the zip; part of the file format.
        /// </summary>
        public const string ZipEntryName = "dataset.xml";

        /// <summary>
        /// Mask used for every file this app writes. Reading accepts any mask the header names.
        /// </summary>
        public const ScrambleMask WriteMask = ScrambleMask.KI;

        private static readonly char[] InvalidNameChars =
            Path.GetInvalidFileNameChars().Union("\\/:*?\"<>|").ToArray();

        private readonly IDataSetService _dataSetService;
        private readonly IZipService _zipService;
        private readonly IScrambleService _scrambleService;
        private readonly IHeaderService _headerService;

        public InveorFileService(IDataSetService dataSetService, IZipService zipService,
            IScrambleService scrambleService, IHeaderService headerService)
        {
            _dataSetService = dataSetService;
            _zipService = zipService;
            _scrambleService = scrambleService;
            _headerService = headerService;
        }

        /// <summary>
        /// Emits a new MemoryStream at position 0 that the subscriber owns.
        /// </summary>
        public IObservable<Stream> CreateStream(TwinData data) =>
            Observable.FromAsync(() => CreateStreamAsync(data));

        /// <summary>
        /// Reads the stream from its current position; the stream is left open for its owner.
        /// A missing or broken header, a wrong zip or a missing entry fails the observable with
        /// InvalidDataException.
        /// </summary>
        public IObservable<TwinData> ReadStream(Stream stream) =>
            Observable.FromAsync(() => ReadStreamAsync(stream));

        /// <summary>
        /// File name without folder and ending (the callers add both): the serial number, cleaned
        /// for use in a file name.
        /// </summary>
        public string Filename(string serialNr) => CleanForFileName(serialNr);

        private async Task<Stream> CreateStreamAsync(TwinData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            using (var xml = _dataSetService.Create(data))
            using (var zipped = await _zipService.Zip(xml, ZipEntryName).ConfigureAwait(false))
            using (var scrambled = _scrambleService.Scramble(zipped, WriteMask))
            {
                return await _headerService.AddHeader(scrambled, WriteMask).ConfigureAwait(false);
            }
        }

        private async Task<TwinData> ReadStreamAsync(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            using (var payload = await _headerService.RemoveHeader(stream).ConfigureAwait(false))
            using (var unscrambled = _scrambleService.Scramble(payload.Stream, payload.Mask))
            using (var xml = await _zipService.Unzip(unscrambled, ZipEntryName).ConfigureAwait(false))
            {
                return _dataSetService.Create(xml);
            }
        }

        /// <summary>
        /// Drops control characters (the device pads its strings with NUL), replaces characters that
        /// are not allowed in file names on Android or Windows with "_", and trims spaces and dots.
        /// </summary>
        private static string CleanForFileName(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var builder = new StringBuilder(value.Length);
            foreach (var c in value.Where(c => !char.IsControl(c)))
                builder.Append(InvalidNameChars.Contains(c) ? '_' : c);

            return builder.ToString().Trim(' ', '.');
        }
    }
}
