using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Derived process values, already formatted for display.
    /// </summary>
    public interface IProcessValueCalculatorService
    {
        /// <summary>
        /// Used for example for "Schein- oder Blindleistung"
        /// </summary>
        IObservable<string> GetProcessValue1 { get; }

        /// <summary>
        /// Used for example for "Leistungsfaktor" or "Drehmoment-Präfix"
        /// </summary>
        IObservable<string> GetProcessValue2 { get; }
    }
}
