using Evravan.Forms.Utils;
using System.IO;
using System;

namespace Evravan.Forms.Services
{
    public interface IInveorFileService
    {
        /// <summary>
        /// Creates the inveor file.
        /// The file contains all the infos for:
        /// - Application/EOL/External Data
        /// - Parameters (Read/ Written)
        /// - others
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        IObservable<Stream> CreateStream(TwinData data);

        IObservable<TwinData> ReadStream(Stream stream);

        /// <summary>
        /// Builds the file name from the device serial number.
        /// </summary>
        string Filename(string serialNr);
    }
}
