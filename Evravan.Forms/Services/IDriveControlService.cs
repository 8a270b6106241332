/*
 * Asynchronous request contract with the drive, reached through the Bluetooth device held in
 * Device. It reads machine state, application type, process, device-info, output, analog and error
 * data, and reads and writes parameters. It also sends the bus setpoint, the control word, error
 * confirmation, self-commissioning, SPS input 1 and login or logout; each of these writes and
 * commands returns a bool.
 */
using Evravan.Forms.Models;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IDriveControlService
    {
        IBluetoothDevice Device { get; set; }

        Task<MachineState> GetMachineState();

        Task<ApplType> GetApplType();

        Task<LOCDataIn> GetProcessDataApplication();

        Task<DataFromPs> GetProcessDataPower();

        Task<OperatingData> GetDeviceInfosOperatingData();

        Task<EOLdata> GetDeviceInfosEOL();

        Task<VersionSW> GetDeviceInfosSW();

        /// <summary>
        /// Fetches one ErrorInfo per call, chosen by index.
        /// </summary>
        Task<ErrorInfo> GetErrorInfo(int index);

        Task<Parameter> GetParameter(int index);

        Task<Parameter> GetHmiParameter(int index);

        Task<bool> SetParameter(Parameter parameter);

        /// <summary>
        /// Returns bit masks of active and latched errors, application (Appl) and power section (LE).
        /// </summary>
        Task<(ulong Appl, ulong LE, ulong Appl_Latch, ulong LE_Latch)> GetErrors();

        Task<bool> ConfirmErrors();

        Task<bool> StartSelfcom();

        Task<Paraset> GetActiveParaSet();

        Task<Models.Outputs> GetOutputs();

        Task<Models.InfoAnalogInOut> GetInfoAnalogInOut();

        Task<Models.CustomOperatingData> GetCustomOperatingData();

        Task<bool> SetBusSollwert(float val);

        Task<bool> SetBusControlWord(BusControlWord word);

        //New signal input/output in Parameter renewal drift.
        Task<uint> GetSpsInput1();

        /// <summary>
        /// SPS input 1 is the only SPS value with a setter here; inputs 2 to 4 and all outputs are
        /// read-only.
        /// </summary>
        Task<bool> SetSpsInput1(uint data);

        Task<float> GetSpsInput2();

        Task<float> GetSpsInput3();

        Task<float> GetSpsInput4();

        Task<uint> GetSpsOutput1();

        Task<float> GetSpsOutput2();

        Task<float> GetSpsOutput3();

        Task<float> GetSpsOutput4();

        Task<bool> Login();

        Task<bool> Logout();
    }
}
