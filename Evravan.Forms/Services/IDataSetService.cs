using Evravan.Forms.Utils;
using System.IO;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Converts twin data to a stream and back. A stream written by the first Create should be
    /// readable by the second.
    /// </summary>
    public interface IDataSetService
    {
        /// <summary>
        /// Maps the data of a twin instance to a stream.
        /// </summary>
        /// <param name="twinData">The twin instance.</param>
        /// <returns>Returns a stream of all the read/written data of a twin instance.</returns>
        Stream Create(TwinData twinData);

        /// <summary>
        /// Maps a stream into a twin instance.
        /// </summary>
        /// <param name="stream">Stream of data.</param>
        /// <returns>Returns a twin instance of a data stream.</returns>
        TwinData Create(Stream stream);
    }
}
