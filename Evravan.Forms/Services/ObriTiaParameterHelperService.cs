/*
 * Extends the base unit lookup with parameters whose unit text comes from the language protocol
 * strings, plus extra indices whose unit follows another parameter's value. The check order is own
 * text list, then own mapping, then the base class, which still applies its own mapping and hiding
 * rules.
 */
using Evravan.Forms.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evravan.Forms.Services
{
    public class ObriTiaParameterHelperService : ParameterHelperService
    {
        /// <summary>
        /// Indices whose unit is read from a "ParameterUnit_{index}" protocol entry; for example,
        /// index 71 looks up "ParameterUnit_71".
        /// </summary>
        private readonly ushort[] _parameterUnitList =
        {
            71,
            72,
            74,
            75,
            79,
            145,
            147,
            148,
            149,
            150,
            151,
            152,
            153,
        };
        /// <summary>
        /// Maps a parameter index to the index whose current value selects the unit text; for
        /// example, 70 takes its unit from parameter 103, and 144 takes it from 106.
        /// </summary>
        private readonly Dictionary<ushort, ushort> _parameterUnitMappingList = new Dictionary<ushort, ushort>
        {
            { 70, 103 },
            { 73, 103 },
            { 76, 103 },
            { 77, 103 },
            { 78, 103 },
            { 144, 106 },
            { 146, 106 }
        };

        public ObriTiaParameterHelperService(ILanguageService languageService) : base(languageService) { }

        /// <summary>
        /// The text list is checked before the mapping, so an index in both would use the protocol
        /// text.
        /// </summary>
        public override string GetPhyUnit(Parameter parameter)
        {
            if (ParameterIsNotNullAndIsInParameterUnitList(parameter))
            {
                return ReturnPhyUnitFromTextFile(parameter);
            }
            if (ParameterIsNotNullAndIsInParameterMappingList(parameter, _parameterUnitMappingList))
            {
                return ReturnPhyUnitFromParameter(_parameterUnitMappingList[parameter.Index]);
            }
            return base.GetPhyUnit(parameter);
        }
        private bool ParameterIsNotNullAndIsInParameterUnitList(Parameter parameter)
        {
            return parameter != null && _parameterUnitList.Contains(parameter.Index);
        }
        private string ReturnPhyUnitFromTextFile(Parameter parameter)
        {
            try
            {
                var result = LanguageService.GetProtocol($"ParameterUnit_{parameter.Index}");
                // The "\-" entry is turned into an empty unit, which is the same rule the base
                // class applies to mapped units.
                if (result == "\\-")
                {
                    return "";
                }
                return result;
            }
            catch (Exception)
            {
            }
            // A failed lookup also yields an empty unit rather than an exception.
            return string.Empty;
        }
    }
}
