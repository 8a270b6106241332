/*
 * Supplies process value 2 as display text, but shows a not-available protocol text instead while
 * bit 9 of the first SPS output word is set. It builds the same analog-input, parameter and
 * parameter-set pipeline as the base class and merges two branches that are gated on opposite
 * states of that bit.
 */
using System;
using System.Reactive.Linq;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Services
{
    /// <inheritdoc />
    public class ObriTiaProcessValueCalculatorService : ProcessValueCalculatorService
    {
        /// <inheritdoc />
        public ObriTiaProcessValueCalculatorService(ILanguageService languageService) : base(languageService)
        {
        }

        /// <inheritdoc />
        public override IObservable<string> GetProcessValue2
        {
            get
            {
                var driveControlTwin = IoC.Get<IDriveControlTwin>();

                // Emits only after all three sources have produced a value, then again each time
                // any of them changes.
                var processValue2 = driveControlTwin
                    .InfoAnalogInOut
                    .CombineLatest(driveControlTwin.Parameter, (actData, parameters) => (actData, parameters))
                    .CombineLatest(driveControlTwin.ActiveParaSet, (tuple, paraset) =>
                        (tuple.actData, tuple.parameters, paraset))
                    .Select(tuple =>
                    {
                        var (actData, parameters, paraset) = tuple;
                        return GetProcessValue2String(actData, parameters, paraset);
                    });

                // The computed branch also waits for SpsOutput1 and re-emits when it changes, so
                // clearing bit 9 shows the current value again at once.
                return Observable.Merge(
                    driveControlTwin.SpsOutput1
                        .Where(data => data.IsBit9Set())
                        .Select(_ => LanguageService.GetProtocol("ObriTia_ParameterUnit_NA")),
                    processValue2
                        .CombineLatest(driveControlTwin.SpsOutput1, (pv2String, spsOut1) => (pv2String, spsOut1))
                        .Where(tuple => !tuple.spsOut1.IsBit9Set())
                        .Select(tuple => tuple.pv2String));
            }
        }
    }
}
