/*
 * Runs the identification step and returns to CommissioningOnePage when it ends. With demo data,
 * StartAsync only waits and navigates back. Otherwise it watches the machine state to drive the
 * error toast, starts SelfCom on the twin, and chains three stages. Each stage is subscribed from
 * the previous one's completion handler: wait around self_comissioning, wait for a different
 * state, then load two parameters and navigate. A TimeoutException in the second stage starts a
 * reconnect loop, which restarts that stage after a successful reconnect.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evravan.Forms.ViewModels
{
    public class MototidentifikationRunningPageViewModel : BaseConnectedStateViewModel
    {
        private readonly IIntervalService _intervalService;
        /// <summary>
        /// Created once in the constructor so the machine-state subscription shows and hides the
        /// same toast as fehlerstopp comes and goes.
        /// </summary>
        private readonly IToast _errorToast;

        public DelegateCommand CancelCommand => new DelegateCommand(async () => await NavigationService.ClearStackAndNavigateAsync("CommissioningOnePage"));

        public MototidentifikationRunningPageViewModel(ILogger logger, ILanguageService languageService, ICustomNavigationService navigationService, IDriveControlTwin twin, IToastService toastService, IMachineStateService machineStateService, IIntervalService intervalService) : base(logger, languageService, navigationService, twin, toastService, machineStateService)
        {
            _intervalService = intervalService;
            _errorToast = toastService.CreateError(languageService.GetUI("Error_Title_Common"), languageService.GetUI("Motoridentifikation_Error"));
        }

        public override async Task StartAsync(INavigationParameters parametes)
        {
            if(Twin.DataSource == DataSource.Demo)
            {
                // With demo data SelfCom is never started; the page only waits 3 seconds before
                // leaving.
                await Task.Delay(3000);
                await NavigationService.ClearStackAndNavigateAsync("CommissioningOnePage");
                return;
            }

            // Subscribed before SelfCom starts so that a fehlerstopp reached while starting still
            // shows the error toast.
            SubscribeForErrorStatus();

            var startedSuccessfully = await StartSelfcom();
            if (!startedSuccessfully)
            {
                Logger.LogInformation("SelfCom was not possible!");
                // The error toast is shown, and the page stays open with no status subscriptions.
                ToastService.CreateError(LanguageService.GetUI("Error_Title_Common"), LanguageService.GetUI("Motoridentifikation_Error")).Show();
                return;
            }

            SubscribeForStatusSelfCom();
        }

        private void SubscribeForErrorStatus()
        {
            // Shows the toast in fehlerstopp and hides it for any other state; the error handler
            // calls this method again, so a failing stream is replaced by a new subscription
            // instead of ending the error display.
            Twin.MachineStateObservable.Subscribe(status =>
            {
                if (status == MachineState.fehlerstopp)
                    _errorToast.Show();
                else
                    _errorToast.Hide();
            }, e => SubscribeForErrorStatus())
                .DependsOn(this, "SubscribeForErrorStatus");
        }

        /// <summary>
        /// Turns an exception from Twin.StartSelfCom into a logged false, so StartAsync treats a
        /// thrown start the same as a refused one.
        /// </summary>
        private async Task<bool> StartSelfcom()
        {
            try
            {
                return await Twin.StartSelfCom();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Erro while selfcom!");
            }

            return false;
        }

        private void SubscribeForStatusSelfCom()
        {
            // First stage: every state is only logged; the second stage is subscribed only when
            // this stream completes. An error is just logged, so the chain stops there and the
            // page stays open.
            Twin.MachineStateObservable
                .TakeUntilInclusive(x => x == MachineState.self_comissioning)
                .Schedule(NextOn.NewThread)
                .Subscribe((state) => { Logger.LogInformation($"1 Status: {state} - Connected: {Device.IsConnected}"); }, (e) => Logger.LogError(e, "Error while getting machine status!"),
                () => 
                {
                    SubscribeForStatusNotSelfCom();
                })
                .DependsOn(this, "SubscribeForStatusSelfCom");
        }

        private void SubscribeForStatusNotSelfCom()
        {
            // Second stage, using the inverse predicate of the first; TryReconnect also subscribes
            // it again after a reconnect.
            Twin.MachineStateObservable
                .TakeUntilInclusive(x => x != MachineState.self_comissioning)
                .Schedule(NextOn.NewThread)
                .Subscribe((state) => { Logger.LogInformation($"2 Status: {state} - Connected: {Device.IsConnected}"); }, (e) =>
                {
                    Logger.LogError(e, "Error while waiting for connection reset!");
                    // Only a timeout starts the reconnect loop; any other error leaves the flow
                    // stopped at this stage.
                    if (e is TimeoutException)
                        TryReconnect();
                }, 
                () => 
                {
                    LoadParametersAndNavigateSubscription();
                })
                .DependsOn(this, "SubscribeForStatusNotSelfCom");
        }

        private void TryReconnect()
        {
            // Polls IsConnected every second and waits for the first false. After 5 seconds it
            // calls Twin.Device.TryReconnect every 2 seconds until one result is true, and Take(1)
            // then disposes the polling. A further 5 second pause comes before the completion
            // handler. If the device never reports false, this keeps polling and never completes.
            _intervalService.Interval(TimeSpan.FromSeconds(1))
                .Select(_ => Twin.Device.IsConnected)
                .Do(connectedStatus => Logger.LogWarning($"IsConnected: {connectedStatus}"))
                .WhereIsFalse()
                .Take(1)
                .Delay(TimeSpan.FromSeconds(5))
                .SelectMany(_intervalService.Interval(TimeSpan.FromSeconds(2))
                    .SelectMany(_ => Twin.Device.TryReconnect()))
                .Do(tryReconnect => Logger.LogInformation($"TryReconnect: {tryReconnect}"))
                .WhereIsTrue()
                .Take(1)
                .Delay(TimeSpan.FromSeconds(5))
                .Subscribe(_ => { },
                e =>
                {
                    Logger.LogError(e, "Error while reconnecting!");
                },
                () =>
                {
                    Logger.LogInformation("Connected!");
                    // Resumes the flow by waiting again for the state change of the second stage.
                    SubscribeForStatusNotSelfCom();
                });
        }

        private void LoadParametersAndNavigateSubscription()
        {
            // Loads parameter 372 for each value produced by loading 371. Navigation happens only
            // when the whole chain completes; an error is logged and no navigation follows.
            Twin.LoadParameter(371)
                .SelectMany(_ => Twin.LoadParameter(372))
                .Schedule(CreateOn.NewThread, NextOn.UI)
                .Subscribe((parameter) => { Logger.LogWarning($"3 Status: {parameter} - Connected: {Device.IsConnected}"); }, (e) => Logger.LogError(e, "Error while loading new paramters!"),
                async () => 
                {
                    await NavigationService.ClearStackAndNavigateAsync("CommissioningOnePage");
                })
                .DependsOn(this, "SubscribeForStatusSelfCom");
        }
    }
}
