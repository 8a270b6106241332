/*
 * Reads a tab-separated language file into a lookup from text keys to the translated text in one
 * language's column. The first row is a header, and the column for the requested language is the
 * first header that contains that language's locale code. Each later row builds its key from its
 * first three fields and takes its value from that column, unescaped. A "copypvalues" row adds no
 * text of its own; it duplicates entries that earlier rows have already added.
 */
using CsvHelper;
using Evravan.Forms.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms.Internals;
using static Evravan.Forms.Services.SupportedLanguageMethods;

namespace Evravan.Forms.Services
{
    public class LangFileDeserializerService : ILangFileDeserializerService
    {
        private readonly IConstants _constants;

        public LangFileDeserializerService(IConstants constants)
        {
            _constants = constants;
        }

        /// <summary>
        /// Every key must be produced once only: a row or copy that yields a key already present
        /// makes Dictionary.Add throw, and that ends the whole parse.
        /// </summary>
        public Dictionary<string, string> ParseDeviceTexts(StreamReader fileReader, SupportedLanguage lang)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            using (CsvReader csv = new CsvReader(fileReader))
            {
                csv.Configuration.Delimiter = "\t";
                csv.Configuration.HasHeaderRecord = true;
                // The first Read loads the header row, and ReadHeader stores it so that
                // Context.HeaderRecord is filled before the column index is looked up.
                csv.Read();
                csv.ReadHeader();
                var csvIndex = GetIndexForLangInCsv(lang, csv);

                while (csv.Read())
                {
                    string key = csv.GetField(0);
                    string id = csv.GetField(1);
                    string value = csv.GetField(2);
                    // A "copypvalues" row copies every entry keyed "pvalue_<value>_..." to the same
                    // key with "pvalue_<id>_", so the rows it copies from must come earlier in the
                    // file.
                    if (key == "copypvalues")
                    {
                        dic.Where(x => x.Key.StartsWith("pvalue_" + value + "_", StringComparison.InvariantCulture))
                        .Select(x => (x.Key.Replace("pvalue_" + value + "_", "pvalue_" + id + "_"), x.Value))
                        .ToList().ForEach(x => dic.Add(x.Item1, x.Item2));
                    }
                    else
                    {
                        // For example, key "pvalue", id "3" and value "1" give "pvalue_3_1", which
                        // a later "copypvalues" row with value "3" can copy.
                        var lookupKey = GetDictionaryKeyFromDeviceTextEntry(key, id, value);
                        dic.Add(lookupKey, GetValue(csv, csvIndex));
                    }
                }
                return dic;
            }
        }

        private int GetIndexForLangInCsv(SupportedLanguage lang, CsvReader csv)
        {
            var header = csv.Context.HeaderRecord;
            var mapping = CreateIndexMapping(header);
            // The indexer throws KeyNotFoundException when lang is not in
            // _constants.SupportedLanguages, because only those languages get a mapping.
            return mapping[lang];
        }

        private IDictionary<SupportedLanguage, int> CreateIndexMapping(string[] header)
        {
            var mapping = new Dictionary<SupportedLanguage, int>();
            foreach (var supportedLanguage in _constants.SupportedLanguages)
            {
                // Contains matches part of a header name, so a header such as "text_de" would
                // match German's "de"; the first matching column is used.
                var indexOf = header.IndexOf(headerString => headerString.Contains(supportedLanguage.LocaleFromLanguage()));
                mapping.Add(supportedLanguage, indexOf);
            }
            return mapping;
        }

        /// <summary>
        /// Empty id and value give the bare key; an empty value gives "key_id"; otherwise the
        /// result is "key_id_value". An empty id with a value present gives "key__value".
        /// </summary>
        private static string GetDictionaryKeyFromDeviceTextEntry(string key, string id, string value)
        {
            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(value))
                return key;
            else
                return string.IsNullOrEmpty(value) ? key + "_" + id : key + "_" + id + "_" + value;
        }

        private static string GetValue(CsvReader csv, int csvIndex)
        {
            return StringUtils.Unescape(csv.GetField(csvIndex));
        }
    }
}
