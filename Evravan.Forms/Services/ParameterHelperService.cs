/*
 * Answers per-parameter display questions: whether an index uses a dropdown, whether it is
 * censored, which texts fill a dropdown, and which unit to show. Unit lookup can follow another
 * parameter's live value. It does this by combining the twin's parameter stream with the active
 * parameter set and blocking until a first value arrives. Derived classes override GetPhyUnit and
 * reuse the protected mapping helpers.
 */
using Evravan.Forms.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public class ParameterHelperService : IParameterHelperService
    {
        public ParameterHelperService(ILanguageService languageService)
        {
            LanguageService = languageService;
        }
        protected readonly ILanguageService LanguageService;
        /// <summary>
        /// Indices shown as dropdowns; IsDropDownParameter is a linear search of this array.
        /// </summary>
        protected readonly int[] DropdownParameters = {
            5,
            6,
            7,
            8,
            19,
            25,
            28,
            34,
            40,
            41,
            42,
            50,
            53,
            55,
            56,
            59,
            62,
            65,
            81,
            82,
            103,
            106,
            110,
            111,
            112,
            113,
            114,
            115,
            116,
            117,
            118,
            119,
            120,
            121,
            122,
            123,
            124,
            125,
            133,
            134,
            135,
            136,
            137,
            138,
            139,
            142,
            160,
            171,
            174,
            175,
            176,
            177,
            178,
            179,
            183,
            186,
            188,
            264,
            341,
            367,
            368,
            376,
            387,
            393,
            394,
            396,
            403,
            408
        };
        /// <summary>
        /// Indices whose unit text depends on the value of another parameter; for example, 104 and
        /// 105 read parameter 103, and 107 and 108 read parameter 106.
        /// </summary>
        private readonly Dictionary<ushort, ushort> _parameterUnitMappingList = new Dictionary<ushort, ushort>
        {
            { 104, 103 },
            { 105, 103 },
            { 107, 106 },
            { 108, 106 },
        };
        /// <summary>
        /// Unit prefixes that are suppressed; because StartsWith is used, a unit such as "int16" is
        /// hidden as well.
        /// </summary>
        protected virtual string[] DontShowPhyUnit { get; } = {
            "int",
            "ipv4"
        };

        public virtual bool IsDropDownParameter(int index) => DropdownParameters.Contains(index);
        /// <summary>
        /// Censored means index 165 or any index from 358 to 361 inclusive.
        /// </summary>
        public virtual bool IsCensored(int index) => index == 165 || index >= 358 && index <= 361;

        /// <summary>
        /// Emits one pair per value from low to high inclusive; for example, low 0 and high 2 give
        /// 3 items such as "1: text". If the protocol lookup fails, the pair's string is null but
        /// the value stays, so the caller can skip it.
        /// </summary>
        public virtual IObservable<(string, int)> GetDropDownItemStrings(int low, int high, ushort index)
        {
            return Observable.Range(low, high - low + 1).Select(i => {
                try
                {
                    return ($"{i}: {LanguageService.GetProtocol($"pvalue_{index}_{i}")}", i);
                }
                catch (Exception)
                {
                    return ((string)null, i);
                }
            });
        }

        /// <summary>
        /// The mapping is checked first, so a mapped parameter's own PhyUnit is ignored. A null
        /// parameter returns an empty string.
        /// </summary>
        public virtual string GetPhyUnit(Parameter parameter)
        {
            if (ParameterIsNotNullAndIsInParameterMappingList(parameter, _parameterUnitMappingList))
            {
                return ReturnPhyUnitFromParameter(_parameterUnitMappingList[parameter.Index]);
            }
            if (parameter == null || IsDontShowPhyUnit(parameter)) return string.Empty;
            return parameter.PhyUnit;
        }
        private bool IsDontShowPhyUnit(Parameter parameter)
        {
            return DontShowPhyUnit.Any(phyUnit => parameter.PhyUnit.StartsWith(phyUnit));
        }
        protected static bool ParameterIsNotNullAndIsInParameterMappingList(Parameter parameter, Dictionary<ushort, ushort> parameterMappingList)
        {
            return parameter != null && parameterMappingList.ContainsKey(parameter.Index);
        }
        /// <summary>
        /// Blocks the calling thread until both the parameter stream and the active parameter set
        /// have produced a value. It then uses the first combination only.
        /// </summary>
        protected string ReturnPhyUnitFromParameter(ushort idOfMappedParameter)
        {
            var twin = IoC.Get<IDriveControlTwin>();
            // Reads the mapped parameter's value for the active set, casts it to int, and looks up
            // "pvalue_{index}_{value}"; for example, if parameter 103 holds 2, the lookup is
            // "pvalue_103_2". The "\-" text becomes an empty unit.
            return twin.Parameter.CombineLatest(twin.ActiveParaSet, (parameters, paraset) => GetValue(parameters[idOfMappedParameter], paraset))
                .Select(parameterValue => LanguageService.GetProtocol($"pvalue_{idOfMappedParameter}_{parameterValue}"))
                .Select(phyUnit => phyUnit == "\\-" ? "" : phyUnit)
                .Take(1)
                .ToTask().Result;
        }
        private static int GetValue(Parameter parameter, Paraset paraset)
        {
            // Any parameter set other than ActValue reads the default value, and the float-to-int
            // cast drops the fraction.
            return paraset == Paraset.ActValue ? (int)parameter.ValueAct : (int)parameter.ValueDef;
        }
    }
}
