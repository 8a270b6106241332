using Evravan.Forms.Models;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    using System;

    /// <summary>
    /// Publishes the machine state as display text plus colour.
    /// </summary>
    public interface IMachineStateService
    {
        IObservable<MachineStateInfo> GetTextAndColor();
    }
}
