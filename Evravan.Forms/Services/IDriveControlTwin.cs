using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Cached image of the device. ReadAllData fills it, and the observables then publish its
    /// contents.
    /// </summary>
    public interface IDriveControlTwin
    {
        IBluetoothDevice Device { get; set; }

        /// <summary>
        /// Device, File or Demo. File and Demo have no live link behind them.
        /// </summary>
        DataSource DataSource { get; }

        ApplType ApplType { get; }

        EOLdata EOLdata { get; }

        VersionSW VersionSW { get; }

        IObservable<long> ZeitAmNetz { get; }

        /// <summary>
        /// Liest alle notwendigen Daten in die Twin ein.
        /// ACHTUNG Anwendungsschicht holt sich danach die Daten über die einzelnen Observable (Parameter, Errors etc.).
        /// </summary>
        /// <returns></returns>
        IObservable<Unit> ReadAllData();

        IObservable<OperatingData> OperatingData { get; } 

        IObservable<DataFromPs> DataFromPs { get; } 

        /// <summary>
        /// Keyed by parameter index.
        /// </summary>
        IObservable<IDictionary<int, Parameter>> Parameter { get; }

        IObservable<Paraset> ActiveParaSet { get; }

        IObservable<(List<CurrentError> currentErrors, List<CurrentError> latchErrors)> GetCurrentAndLatchErrors { get; }

        IObservable<IList<ErrorInfo>> ErrorInfo { get; } 

        IObservable<MachineState> MachineStateObservable { get;  }

        IObservable<LOCDataIn> LOCDataIn { get;  }

        IObservable<Models.Outputs> Outputs { get; }

        IObservable<Models.InfoAnalogInOut> InfoAnalogInOut { get; }

        IObservable<Models.CustomOperatingData> CustomOperatingData { get; }

        /// <summary>
        /// Schreibt ein Parameter auf dem Geraet.
        /// Zusaetzlich setzt sich der Twin auf dirty.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="actParaset"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        IObservable<bool> SetParameter(Parameter parameter, Paraset actParaset, float value);

        /// <summary>
        /// Returns the cached value. LoadParameter reads it from the device again.
        /// </summary>
        IObservable<Parameter> GetParameter(int index);

        IObservable<bool> SetSollwert(float value);

        IObservable<bool> SetControlWord(BusControlWord word);

        Task<bool> ConfirmErrors();

        Task<bool> StartSelfCom();

        /// <summary>
        /// Führt einen Get auf dem Device aus und updaten nach erfolgreichem
        /// Read die Parameter der Twin und gibt den neuen Wert zurueck.
        /// Der Parameter wird durch den `Inc/DecrementModWiFaRevIndex()` konvertiert.
        /// </summary>
        /// <returns></returns>
        IObservable<Parameter> LoadParameter(int index);

        /// <summary>
        /// Snapshot used for saving, mailing and the data file.
        /// </summary>
        TwinData GetTwinData();

        /// <summary>
        /// Progress of ReadAllData. Subscribers may use it to show loading state.
        /// </summary>
        IObservable<double> ReadDataProgress { get; }

        IObservable<double> SendDataProgress { get; }

        /// <summary>
        /// Reflects whether the motor is started. It is published for the UI to follow.
        /// </summary>
        IObservable<bool> IsMotorStarted { get; }

        /// <summary>
        /// Manual mode is set locally through SetInManualMode.
        /// </summary>
        IObservable<bool> IsInManualMode { get; }

        void SetInManualMode(bool value);

        IList<Parameter> HmiParameter { get; }

        // New signal input/output in Parameter renewal drift.
        IObservable<uint> SpsInput1 { get; }
        IObservable<float> SpsInput2 { get; }
        IObservable<float> SpsInput3 { get; }
        IObservable<float> SpsInput4 { get; }
        IObservable<uint> SpsOutput1 { get; }
        IObservable<float> SpsOutput2 { get; }
        IObservable<float> SpsOutput3 { get; }
        IObservable<float> SpsOutput4 { get; }

        Task<bool> SetSpsInput1(uint data);
    }
}
