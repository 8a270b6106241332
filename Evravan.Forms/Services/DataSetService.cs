/*
 * Serializes a whole TwinData to an XML stream and parses such a stream back. Both directions run
 * the same ordered list of group services. Create(TwinData) concatenates each service's parameter
 * elements under Device/parameterlist. Create(Stream) hands the parameterlist children to every
 * service, and each fills its own part of a fresh TwinData.
 */
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Evravan.Forms.Services
{
    public class DataSetService : IDataSetService
    {
        private const string RootElementName = "Device";
        private const string SubRootElementName = "parameterlist";

        /// <summary>
        /// The order of this list fixes the order of parameter groups in the written file and the
        /// order in which the reading services fill TwinData.
        /// </summary>
        private readonly List<IBaseParameterService> _parameterServices;
        private readonly ILogger _log;

        public DataSetService(ILogger log, IParameterHelperService parameterHelperService, ILanguageService languageService)
        {
            _log = log;
            _parameterServices = new List<IBaseParameterService>
            {
                new GroupIdParametersService(parameterHelperService, languageService),
                new GroupIdLocDataInService(languageService),
                new GroupIdOperatingDataService(languageService),
                new GroupIdEolDataService(languageService),
                new GroupIdUtabFloatService(languageService),
                new GroupIdUtabUint32Service(languageService),
                new GroupIdAusgaengeService(languageService),
                new GroupIdInfoAnalogService(languageService),
                new GroupIdVoltMeasureService(languageService),
                new GroupIdErrorInfoService(languageService),
                new GroupIdVersionsService(languageService),
                new GroupIdControlService(languageService),
                new GroupIdMmiDataService(languageService),
                new GroupIdJwxInfoService(languageService),
                new GroupIdErrorCountersService(languageService),
                new GroupIdUtabUint8Service(languageService),
                new GroupIdStoDataInService(languageService)
            };
        }

        /// <summary>
        /// The declaration names utf-16, matching the Encoding.Unicode reader in Create(Stream).
        /// The stream is rewound to position 0 so the caller can read it straight away, and the
        /// caller is responsible for disposing it.
        /// </summary>
        public Stream Create(TwinData twinData)
        {
            var parameterList = new List<XElement>();
            foreach (var parameterService in _parameterServices)
            {
                parameterList.AddRange(parameterService.Create(twinData));
            }

            var subroot = new XElement(SubRootElementName, parameterList);
            var root = new XElement(RootElementName, subroot);
            root.SetAttributeValue("type", "Inveor");

            var xmlDoc = new XDocument(
                new XDeclaration("1.0", "utf-16", string.Empty),
                root);
            // Logs the full document text at debug level.
            _log.LogDebug($"Created XML:{xmlDoc}");
            var stream = new MemoryStream();
            xmlDoc.Save(stream);
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }

        /// <summary>
        /// Reads the whole stream as UTF-16 text, strips characters that XmlConvert rejects, writes
        /// the cleaned text into a second buffer and parses that. Disposing the reader also
        /// disposes the input stream.
        /// </summary>
        public TwinData Create(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.Unicode))
            using (var xmlStream = new MemoryStream())
            {
                var strXml = BaseParameterService.RemoveIllegalChars(reader.ReadToEnd());
                var uniEncoding = new UnicodeEncoding();

                // Re-encodes the cleaned text as UTF-16 little-endian, the encoding its utf-16
                // declaration names.
                var byteArray = uniEncoding.GetBytes(strXml);
                xmlStream.Write(byteArray, 0, byteArray.Length);
                xmlStream.Seek(0, SeekOrigin.Begin);
                // Fragment conformance relaxes the single-root document check; no schema
                // validation is done.
                var settings = new XmlReaderSettings { ValidationType = ValidationType.None, ConformanceLevel = ConformanceLevel.Fragment };
                var xmlReader = XmlReader.Create(xmlStream, settings);
                var doc = XDocument.Load(xmlReader);

                // Takes the children of the first child of the root, which are the parameter
                // elements under Device/parameterlist, without checking element names. If the
                // document lacks those levels the result is null, and that null is what every
                // service receives.
                var inParameterlist = doc?.Elements().FirstOrDefault()?.Elements().FirstOrDefault()?.Elements().ToList();
                var twinData = new TwinData();
                foreach (var baseParameterService in _parameterServices)
                {
                    baseParameterService.Create(inParameterlist, twinData);
                }
                return twinData;
            }
        }
    }
}
