/*
 * Once started, the view model reads the first parameter set Twin publishes and, if it holds the
 * three unit parameters, builds a dropdown view model for each. It then watches the inlet and
 * outlet dropdowns, and 200 ms after a selection changes it reloads a fixed list of further
 * parameters from Twin one by one. Each subscription is registered with the view model under the
 * name of the method that made it. Dispose releases the three dropdowns before the base class
 * cleans up.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive;

namespace Evravan.Forms.ViewModels.ObriTia
{
    public class ObriTiaUnitPageViewModel : BaseHamburgerViewModel
    {
        /// <summary>
        /// Keys of the three unit parameters in the Twin.Parameter dictionary.
        /// </summary>
        private const int PowerUnitParameterIndex = 0x97;
        private const int InletPressureUnitParameterIndex = 0x67;
        private const int OutletPressureUnitParameterIndex = 0x6A;

        protected override HmiParameterIndex HmiParameterIndexForPage { get; } = HmiParameterIndex.Unknown;

        private readonly IParameterFactory _parameterFactory;

        private DropDownParameterViewModel _powerUnit;
        public DropDownParameterViewModel PowerUnit
        {
            get => _powerUnit;
            private set => SetProperty(ref _powerUnit, value);
        }

        private DropDownParameterViewModel _inletPressureUnit;
        public DropDownParameterViewModel InletPressureUnit
        {
            get => _inletPressureUnit;
            private set => SetProperty(ref _inletPressureUnit, value);
        }

        private DropDownParameterViewModel _outletPressureUnit;
        public DropDownParameterViewModel OutletPressureUnit
        {
            get => _outletPressureUnit;
            private set => SetProperty(ref _outletPressureUnit, value);
        }

        public ObriTiaUnitPageViewModel(ILogger logger,
                                          ILanguageService languageService,
                                          ICustomNavigationService navigationService,
                                          IDriveControlTwin twin,
                                          IToastService toastService,
                                          IExpertModeStatefulService expertModeStatefulService,
                                          IMachineStateService machineStateService,
                                          INavigationBuilderService navigationBuilderService,
                                          IParameterFactory parameterFactory)
            : base(logger, languageService, navigationService, twin, toastService, expertModeStatefulService, machineStateService, navigationBuilderService)
        {
            _parameterFactory = parameterFactory;
        }

        /// <summary>
        /// Only starts the subscription and completes at once, without waiting for the parameters
        /// to arrive.
        /// </summary>
        public override Task StartAsync(INavigationParameters parametes)
        {
            SubscribeParameters();
            return Task.FromResult(0);
        }

        private void SubscribeParameters()
        {
            // Take(1) comes before Where, so only the first set is checked; if it lacks any of the
            // three keys, nothing is built and no later set is tried.
            Twin.Parameter
                              .Schedule(CreateOn.NewThread, NextOn.UI)
                              .Take(1)
                              .Where(p => p.ContainsKey(PowerUnitParameterIndex) &&
                                         p.ContainsKey(InletPressureUnitParameterIndex) &&
                                         p.ContainsKey(OutletPressureUnitParameterIndex))
                              .Subscribe(twinParams =>
                              {
                                  var power = twinParams[PowerUnitParameterIndex];
                                  // The limits are set before the factory call, so the power
                                  // dropdown is built with a range of 0 to 1.
                                  power.LimitLo = 0;
                                  power.LimitHi = 1;
                                  PowerUnit = _parameterFactory.CreateDropdownViewModel(power);
                                  InletPressureUnit = _parameterFactory.CreateDropdownViewModel(twinParams[InletPressureUnitParameterIndex]);
                                  OutletPressureUnit = _parameterFactory.CreateDropdownViewModel(twinParams[OutletPressureUnitParameterIndex]);
                                  // The change subscriptions start only after the dropdowns exist,
                                  // because they read the InletPressureUnit and OutletPressureUnit
                                  // properties.
                                  SubscribeInletPressureUnitChanges();
                                  SubscribeOutletPressureUnitChanges();
                              },
                                e => Logger.LogError(e, "Error getting parameters!"))
                              .DependsOn(this, nameof(SubscribeParameters));
        }

        /// <summary>
        /// Each selection change is delayed 200 ms and then starts a load; SelectMany merges them,
        /// so fast changes can overlap loads, and an error ends this subscription after it is
        /// logged.
        /// </summary>
        private void SubscribeInletPressureUnitChanges() => 
            InletPressureUnit.OnPropertyChanges(x => x.SelectedItem)
                                  .Delay(TimeSpan.FromMilliseconds(200))
                                  .SelectMany(_ => LoadParametersForInletPressureUnit())
                                  .Subscribe(_ => { },
                                     e => Logger.LogError(e, "Error while setting inlet pressure unit!"))
                                     .DependsOn(this, nameof(SubscribeInletPressureUnitChanges));

        /// <summary>
        /// Loads are awaited one after another in this order, so the first failure skips the rest
        /// and faults the returned task.
        /// </summary>
        private async Task<Unit> LoadParametersForInletPressureUnit()
        {
            await Twin.LoadParameter(0x68);
            await Twin.LoadParameter(0x69);
            await Twin.LoadParameter(0x46);
            await Twin.LoadParameter(0x49);
            await Twin.LoadParameter(0x4C);
            await Twin.LoadParameter(0x4D);
            await Twin.LoadParameter(0x4E);

            return Unit.Default;
        }

        /// <summary>
        /// Mirrors the inlet subscription for the outlet dropdown, with its own parameter list and
        /// error message.
        /// </summary>
        private void SubscribeOutletPressureUnitChanges() =>
            OutletPressureUnit.OnPropertyChanges(x => x.SelectedItem)
                                   .Delay(TimeSpan.FromMilliseconds(200))
                                   .SelectMany(_ => LoadParametersForOutletPressureUnit())
                                   .Subscribe(_ => { },
                                      e => Logger.LogError(e, "Error while setting pressure unit!"))
                                      .DependsOn(this, nameof(SubscribeOutletPressureUnitChanges));

        private async Task<Unit> LoadParametersForOutletPressureUnit() 
        {
            await Twin.LoadParameter(0x6B);
            await Twin.LoadParameter(0x6C);
            await Twin.LoadParameter(0x90);
            await Twin.LoadParameter(0x92);

            return Unit.Default;
        }

        public override void Dispose()
        {
            // The null checks cover a page that is disposed before the parameters arrived and the
            // dropdowns were built.
            PowerUnit?.Dispose();
            InletPressureUnit?.Dispose();
            OutletPressureUnit?.Dispose();
            base.Dispose();
        }
    }
}
