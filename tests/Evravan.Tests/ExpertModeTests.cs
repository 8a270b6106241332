/*
 * Checks the expert mode service. Parameters whose read and write levels lie above the normal
 * level stay hidden and locked until expert mode is activated. Activation compares what the user
 * types with the value of HMI parameter 8, taken from the twin passed to each SetActivated call. A
 * fake popup stands in for the password dialog, and a proxy twin answers only the HMI parameter
 * getter. xUnit builds a new instance for every test, so the popup's counter and the activation
 * state start fresh each time.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Evravan.Forms;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.ViewModels.Models;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Expert mode: levels, and the password taken from HMI parameter 8.
    /// </summary>
    public class ExpertModeTests
    {
        /// <summary>
        /// Answers like the password popup: it closes with a result only on the right entry; after
        /// a wrong one the user can only cancel.
        /// </summary>
        private class PasswordPopup : IPopupService
        {
            /// <summary>
            /// The text the fake user types; it is compared with the password argument by plain
            /// string equality.
            /// </summary>
            public string Entry;
            /// <summary>
            /// Counts password prompts, so a test can show when no prompt was shown.
            /// </summary>
            public int Asked;

            public Task<PopupResult<bool>> ShowPassword(string password)
            {
                Asked++;
                // Only a match gives Result true; on a mismatch the result has Canceled set and
                // Result left false.
                return Task.FromResult(Entry == password
                    ? new PopupResult<bool> { Result = true }
                    : new PopupResult<bool> { Canceled = true });
            }

            /// <summary>
            /// Any other popup throws, so an unexpected dialog fails the test.
            /// </summary>
            public Task<PopupResult<float>> ShowInput(BasePopupParameterViewModel popupParameterViewModel) => throw new NotSupportedException();
            public Task<PopupResult<bool>> ShowControlWarning() => throw new NotSupportedException();
            public Task<PopupResult<bool>> ShowSelfComissioning() => throw new NotSupportedException();
            public Task<PopupResult<string>> ShowFileNameInput(string filename, string fileending) => throw new NotSupportedException();
            public Task<PopupResult<bool>> ShowDeleteFileWarning() => throw new NotSupportedException();
        }

        /// <summary>
        /// The twin the caller hands in; only its HMI parameters are read.
        /// </summary>
        public class Twin : DispatchProxy
        {
            /// <summary>
            /// A single HMI parameter, index 8 with value 4711; the tests expect the typed text
            /// "4711" to be accepted as its password.
            /// </summary>
            public IList<Parameter> Hmi { get; } = new List<Parameter> { new Parameter { Index = 8, ValueAct = 4711 } };

            /// <summary>
            /// DispatchProxy sends every interface call here. Only the HmiParameter property
            /// getter, named get_HmiParameter, is answered; any other member throws and names
            /// itself.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == "get_HmiParameter" ? Hmi : throw new NotSupportedException(targetMethod.Name);
        }

        private readonly PasswordPopup _popup = new PasswordPopup();
        /// <summary>
        /// Create returns an IDriveControlTwin whose calls all reach Twin.Invoke.
        /// </summary>
        private readonly IDriveControlTwin _twin = DispatchProxy.Create<IDriveControlTwin, Twin>();
        private readonly ExpertModeStatefulService _service;
        /// <summary>
        /// Level 2 can be read and written without expert mode; level 3, below, cannot.
        /// </summary>
        private readonly Parameter _normal = new Parameter { PwlRd = 2, PwlWr = 2 };
        private readonly Parameter _expert = new Parameter { PwlRd = 3, PwlWr = 3 };

        public ExpertModeTests()
        {
            // The service receives only the popup; the twin comes in with each SetActivated call.
            _service = new ExpertModeStatefulService(_popup);
        }

        [Fact]
        public void Parameter_above_the_normal_level_is_hidden_until_the_right_password_activates()
        {
            Assert.True(_service.CanShowParameter(_normal) && _service.CanEditParameter(_normal));
            // Before activation the level 3 parameter is neither shown nor editable; both calls
            // must return false.
            Assert.False(_service.CanShowParameter(_expert) || _service.CanEditParameter(_expert));

            _popup.Entry = "4711";
            // Blocks until activation has finished, including the password prompt.
            var result = _service.SetActivated(_twin, true).Wait();

            Assert.True(result.Result && !result.Canceled);
            Assert.True(_service.CanShowParameter(_expert) && _service.CanEditParameter(_expert));
            // Activated must yield true as its first value right after a successful activation.
            Assert.True(_service.Activated.FirstAsync().Wait());
        }

        [Fact]
        public void Wrong_password_does_not_activate_and_gives_a_canceled_result()
        {
            _popup.Entry = "1234";
            var result = _service.SetActivated(_twin, true).Wait();

            // Canceled comes straight from the fake popup, whose only way out after a wrong entry
            // is to cancel.
            Assert.True(result.Canceled);
            Assert.False(_service.Activated.FirstAsync().Wait());
            Assert.False(_service.CanShowParameter(_expert));
        }

        [Fact]
        public void Turning_off_needs_no_password()
        {
            _popup.Entry = "4711";
            _service.SetActivated(_twin, true).Wait();

            var result = _service.SetActivated(_twin, false).Wait();

            // Asked stays at 1, from switching on, so switching off showed no prompt; its result
            // is neither canceled nor true.
            Assert.Equal(1, _popup.Asked);
            Assert.False(result.Canceled || result.Result);
            Assert.False(_service.CanShowParameter(_expert));
        }
    }
}
