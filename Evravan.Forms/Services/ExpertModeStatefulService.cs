using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// A parameter is shown when its read level (PwlRd) and editable when its write level (PwlWr)
    /// is at most the level the mode grants. Expert mode starts off and is turned on only by the
    /// code held in HMI parameter 8 (Expertenmodus).
    /// </summary>
    public class ExpertModeStatefulService : IExpertModeStatefulService
    {
        /// <summary>
        /// Level without expert mode: the user level the app writes parameters with.
        /// </summary>
        private const byte NormalLevel = 2;

        /// <summary>
        /// Level in expert mode: the user level the app reads parameters with, so every parameter
        /// the device hands out.
        /// </summary>
        private const byte ExpertLevel = 5;

        private readonly IPopupService _popupService;
        private readonly BehaviorSubject<bool> _activated = new BehaviorSubject<bool>(false);

        public ExpertModeStatefulService(IPopupService popupService)
        {
            _popupService = popupService;
        }

        /// <summary>
        /// Emits the current state on subscription and every state set afterwards.
        /// </summary>
        public IObservable<bool> Activated => _activated;

        public bool CanShowParameter(Parameter parameter)
        {
            return parameter.PwlRd <= GrantedLevel;
        }

        public bool CanEditParameter(Parameter parameter)
        {
            return parameter.PwlWr <= GrantedLevel;
        }

        /// <summary>
        /// Turning on asks for the password and activates only on a correct entry; a cancel leaves
        /// the state as it was and gives a canceled result. Turning off needs no password. Either
        /// happens on subscription.
        /// </summary>
        public IObservable<PopupResult<bool>> SetActivated(IDriveControlTwin twin, bool value)
        {
            if (!value)
            {
                return Observable.Defer(() =>
                {
                    _activated.OnNext(false);
                    return Observable.Return(new PopupResult<bool> { Result = false });
                });
            }

            return Observable.FromAsync(() => _popupService.ShowPassword(GetPassword(twin)))
                .Do(result =>
                {
                    if (!result.Canceled)
                        _activated.OnNext(result.Result);
                });
        }

        private byte GrantedLevel => _activated.Value ? ExpertLevel : NormalLevel;

        /// <summary>
        /// The value of HMI parameter 8 as the four digits the password popup takes, e.g. 815
        /// gives "0815".
        /// </summary>
        private static string GetPassword(IDriveControlTwin twin)
        {
            var expertMode = twin.HmiParameter.First(p => p.Index == (ushort)HmiParameterIndex.Expertenmodus);
            return ((int)expertMode.ValueAct).ToString("0000", CultureInfo.InvariantCulture);
        }
    }
}
