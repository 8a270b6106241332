/*
 * Turns two analog inputs into scaled process values with units, and exposes each one as a stream
 * of display strings. Each stream waits for the drive twin's analog data, parameter table and
 * active parameter set, then rebuilds the text on every change. The builders read the norm and
 * physical limits from fixed parameter numbers, using actual or default values according to the
 * active set. They run these through Calculate and append a localized unit. Both the streams and
 * the builders are virtual, so a subclass may replace either.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Evravan.Forms.Models;
using Microsoft.Extensions.Logging;

namespace Evravan.Forms.Services
{
    /// <inheritdoc />
    public class ProcessValueCalculatorService : IProcessValueCalculatorService
    {
        /// <summary>
        /// The language service.
        /// </summary>
        protected readonly ILanguageService LanguageService;

        #region Ctor.

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="languageService"></param>
        public ProcessValueCalculatorService(ILanguageService languageService)
        {
            // Derived services also read protocol texts through this field.
            LanguageService = languageService;
        }

        #endregion

        #region Calculate.

        /// <summary>
        /// Calculates individual process value.
        /// </summary>
        /// <param name="ainVal"></param>
        /// <param name="ainNormLow"></param>
        /// <param name="ainNormHigh"></param>
        /// <param name="ainPhysMin"></param>
        /// <param name="ainPhysMax"></param>
        /// <returns></returns>
        private float Calculate(float ainVal, float ainNormLow, float ainNormHigh, float ainPhysMin, float ainPhysMax)
        {
            // The norm limits are compared against ten times the raw input, not the input itself.
            float value = ainVal * 10f;
            float percent;
            // Inputs whose magnitude is within ainNormLow count as zero percent. This gives a dead
            // band of that width on both sides of zero.
            if (Math.Abs(value) <= ainNormLow)
            {
                percent = 0.0f;
            }
            else
            {
                // Positive values map linearly from ainNormLow..ainNormHigh onto 0..100 percent
                // and clamp at 100; negative values mirror this onto 0..-100. Equal norm limits
                // never reach a division, because any value outside the dead band then falls into
                // a clamp branch.
                if (value > 0f)
                {
                    if (value < ainNormHigh)
                        percent = (value - ainNormLow) / (ainNormHigh - ainNormLow) * 100f;
                    else
                        percent = 100f;
                }
                else if (value > -ainNormHigh)
                    percent = (value + ainNormLow) / (ainNormHigh - ainNormLow) * 100f;
                else
                    percent = -100f;
            }

            // Example: ainVal 0.5, norm limits 1 and 10, and physical range 20 to 120 give value 5
            // and percent (5-1)/9*100 = 44.44, so the result is 44.44*100*0.01 + 20 = 64.44. An
            // input of -0.5 gives -64.44, and zero percent yields ainPhysMin.
            var result = percent * (ainPhysMax - ainPhysMin) * 0.01f;
            // The minimum is added for zero or positive percent and subtracted for negative
            // percent, so negative results are pushed away from zero by ainPhysMin.
            if (percent < 0f)
                result -= ainPhysMin;
            else
                result += ainPhysMin;

            return result;
        }

        #endregion

        #region ProcessValue1.

        /// <inheritdoc />
        public virtual IObservable<string> GetProcessValue1
        {
            get
            {
                var driveControlTwin = IoC.Get<IDriveControlTwin>();

                return driveControlTwin
                    .InfoAnalogInOut
                    .CombineLatest(driveControlTwin.Parameter, (data, parameters) => (data, parameters))
                    .CombineLatest(driveControlTwin.ActiveParaSet, (tuple, paraset) => (tuple.data, tuple.parameters, paraset))
                    .Select(tuple =>
                    {
                        var (data, parameters, paraset) = tuple;
                        return GetProcessValue1String(data, parameters, paraset);
                    });
            }
        }

        /// <summary>
        /// Builds the <see cref="GetProcessValue1"/> string.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <param name="paraset"></param>
        /// <returns></returns>
        protected virtual string GetProcessValue1String(InfoAnalogInOut data, IDictionary<int, Parameter> parameters, Paraset paraset)
        {
            // Parameters 26 and 27 supply the norm limits, and 104 and 105 supply the physical
            // range. A missing key throws from the dictionary indexer.
            var processValue1 = Calculate(data.an_in_1, GetValue(parameters[26], paraset), GetValue(parameters[27], paraset), GetValue(parameters[104], paraset), GetValue(parameters[105], paraset));
            // The unit key is built from parameter 103 truncated to an integer. Every
            // backslash-hyphen pair is removed from the returned text.
            var processValue1Unit = LanguageService.GetProtocol($"pvalue_103_{(int) GetValue(parameters[103], paraset)}").Replace(@"\-", "");
            return $"{processValue1:0.00} {processValue1Unit}";
        }

        #endregion

        #region ProcessValue2.

        /// <inheritdoc />
        public virtual IObservable<string> GetProcessValue2
        {
            get
            {
                var driveControlTwin = IoC.Get<IDriveControlTwin>();

                return driveControlTwin
                    .InfoAnalogInOut
                    .CombineLatest(driveControlTwin.Parameter, (data, parameters) => (data, parameters))
                    .CombineLatest(driveControlTwin.ActiveParaSet, (tuple, paraset) => (tuple.data, tuple.parameters, paraset))
                    .Select(tuple =>
                    {
                        var (data, parameters, paraset) = tuple;
                        return GetProcessValue2String(data, parameters, paraset);
                    });
            }
        }

        /// <summary>
        /// Builds the <see cref="GetProcessValue2"/> string.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parameters"></param>
        /// <param name="paraset"></param>
        /// <returns></returns>
        protected virtual string GetProcessValue2String(InfoAnalogInOut data, IDictionary<int, Parameter> parameters, Paraset paraset)
        {
            // Same as process value 1, but with input 2, parameters 35, 36, 107 and 108, and unit
            // selector 106.
            var processValue2 = Calculate(data.an_in_2, GetValue(parameters[35], paraset), GetValue(parameters[36], paraset), GetValue(parameters[107], paraset), GetValue(parameters[108], paraset));
            var processValue2Unit = LanguageService.GetProtocol($"pvalue_106_{(int) GetValue(parameters[106], paraset)}").Replace(@"\-", "");
            return $"{processValue2:0.00} {processValue2Unit}";
        }

        #endregion

        /// <summary>
        /// Any set other than ActValue reads the default value.
        /// </summary>
        private static float GetValue(Parameter parameter, Paraset paraset) => paraset == Paraset.ActValue ? parameter.ValueAct : parameter.ValueDef;
    }
}
