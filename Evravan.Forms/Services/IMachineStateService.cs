/*
 * Declares a source that pushes MachineStateInfo values, each pairing a machine state with display
 * text and a background colour.
 */
using Evravan.Forms.Models;
using System;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    public interface IMachineStateService
    {
        IObservable<MachineStateInfo> GetTextAndColor();

    }

    public class MachineStateInfo
    {

        public MachineState State { get; set; }

        public string Text { get; set; }

        public Color BgColor { get; set; }
    }
}
