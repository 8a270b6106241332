/*
 * Exchanges table read and write telegrams with a drive over a Bluetooth device and turns the
 * replies into model objects, numbers or success flags. Each public call runs CheckBtDevice first
 * and builds a telegram with ITelegramService. It then hands the telegram to Send, and finally
 * either checks the reply for a drive error code or judges it only by its length or content. Send
 * lets only one exchange run at a time through a single semaphore and waits up to Timeout for one
 * decoded reply frame. Some writes call Login first, which writes a password into table 0; Logout
 * writes a second password the same way.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Utils;
using Microsoft.Extensions.Logging;


#pragma warning disable 4014

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Implementation of the drive control service.
    /// </summary>
    public class DriveControlService : IDriveControlService
    {
        /// <summary>
        /// Milliseconds Send waits for a reply frame before the await throws a TimeoutException.
        /// </summary>
        private const int Timeout = 3000;
        /// <summary>
        /// Status codes a drive returns as the second byte of a two-byte reply whose first byte is
        /// SPF_ERR_OK. HasError recognises only that shape.
        /// </summary>
        public const byte SPF_ERR_OK = 0x00;
        public const byte SPF_ERR_ADDRESS = 0x01;
        public const byte SPF_ERR_COMMAND = 0x02;
        public const byte SPF_ERR_INVALID = 0x03;
        public const byte SPF_ERR_ERASE = 0x04;
        public const byte SPF_ERR_PROGRAM = 0x05;
        public const byte SPF_ERR_LOGIN = 0x06;
        public const byte SPF_ERR_MODE = 0x07;
        public const byte SPF_ERR_MODECHANGE = 0x08;
        public const byte SPF_ERR_MEMPAGE = 0x09;
        public const byte SPF_ERR_MESSAGE = 0x0A;
        public const byte SPF_ERR_LOGINREQ = 0x0B;
        public const byte SPF_ERR_UNKNOWN = 0x0C;
        public const byte SPF_ERR_ACTCMD = 0x10;

        public const byte SPF_ERR_CHECKSUM = 0x81;
        public const byte SPF_ERR_DIRECTION = 0x82;
        public const byte SPF_ERR_BUS_ADDR = 0x83;
        public const byte SPF_ERR_CMDSIZE = 0x84;
        public const byte SPF_ERR_RSPBUFOVL = 0x85;
        public const byte SPF_ERR_SERVBUSY = 0x86;
        public const byte SPF_ERR_SERVINIT = 0x87;
        public const byte SPF_ERR_DATASIZE = 0x88;
        public const byte SPF_ERR_WRPROT = 0x89;
        public const byte SPF_ERR_DEVICE = 0x8A;

        /// <summary>
        /// The read level is sent as the third byte of every parameter read request. The write
        /// level is put in byte 60 of a parameter write.
        /// </summary>
        private const int PrameterReadUserLvl = 0x05;
        private const int PrameterWriteUserLvl = 0x02;
        /// <summary>
        /// ASCII passwords written to table 0 by Login and Logout. Login(string) pads them with
        /// zero bytes, or truncates them, to 7 bytes.
        /// </summary>
        private const string LoginPassword = "MASTER";
        private const string LogoutPassword = "none";

        /// <summary>
        /// Must be set and connected before any public call, or CheckBtDevice throws.
        /// </summary>
        public IBluetoothDevice Device { get; set; }
        private readonly ITelegramService _telegramService;
        private readonly ILogger _logger;

        /// <summary>
        /// Every listed code except SPF_ERR_OK. HasError looks up the second reply byte in this
        /// array.
        /// </summary>
        public readonly byte[] Errors =
        {
            SPF_ERR_ADDRESS, SPF_ERR_COMMAND, SPF_ERR_INVALID, SPF_ERR_ERASE, SPF_ERR_PROGRAM,
            SPF_ERR_LOGIN, SPF_ERR_MODE, SPF_ERR_MODECHANGE, SPF_ERR_MEMPAGE, SPF_ERR_MESSAGE,
            SPF_ERR_LOGINREQ, SPF_ERR_UNKNOWN, SPF_ERR_ACTCMD, SPF_ERR_CHECKSUM, SPF_ERR_DIRECTION,
            SPF_ERR_BUS_ADDR, SPF_ERR_CMDSIZE, SPF_ERR_RSPBUFOVL,
            SPF_ERR_SERVBUSY, SPF_ERR_SERVINIT, SPF_ERR_DATASIZE, SPF_ERR_WRPROT, SPF_ERR_DEVICE
        };

        /// <summary>
        /// Allows one Send subscription at a time, so two requests never listen to the shared
        /// device events at once.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public DriveControlService(ITelegramService telegramService, ILogger logger)
        {
            _telegramService = telegramService;
            _logger = logger;
        }

        /// <summary>
        /// For example, {0x00, 0x0B} is an error. {0x00, 0x00}, {0x01, 0x0B} and any reply that is
        /// not exactly two bytes long are not errors.
        /// </summary>
        private bool HasError(byte[] response)
        {
            return response.Length == 2 && response[0] == SPF_ERR_OK &&
                   Errors.Any(b => response[1] == b);
        }

        /// <summary>
        /// Throws SpfErrorException carrying the code byte. Otherwise it returns, and the caller
        /// goes on to parse the reply as data.
        /// </summary>
        private void CheckSpError(byte[] response)
        {
            if (HasError(response))
            {
                throw new SpfErrorException(response[1]);
            }
        }

        #region getter

        public async Task<MachineState> GetMachineState()
        {
            _logger.LogInformation("GetMachineState called");
            CheckBtDevice();
            // Table getters follow this order: check the device, build a read telegram for one
            // table, Send, check for an error, then parse from offset 0.
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.CONVERTERSTATUS);
            var response = await Send(telegram);
            CheckSpError(response);
            return response.ParseMachineState(0);
        }

        public async Task<ApplType> GetApplType()
        {
            _logger.LogInformation("GetApplType called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.MODULE);
            var response = await Send(telegram);
            // No drive error check happens here, so an error reply reaches ParseApplType as if it
            // were data.
            return response.ParseApplType(0);
        }

        public async Task<LOCDataIn> GetProcessDataApplication()
        {
            _logger.LogInformation("GetProcessDataApplication called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.PROCESS_APPLIKATION);
            var response = await Send(telegram);
            CheckSpError(response);
            return new LOCDataIn(response, 0);
        }

        public async Task<DataFromPs> GetProcessDataPower()
        {
            _logger.LogInformation("GetProcessDataPower called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.PROCESS_POWER);
            var response = await Send(telegram);
            CheckSpError(response);
            return new DataFromPs(response, 0);
        }

        public async Task<OperatingData> GetDeviceInfosOperatingData()
        {
            _logger.LogInformation("GetDeviceInfosOperatingData called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.DEVICEINFO_OPERATINGDATA);
            var response = await Send(telegram);
            CheckSpError(response);
            return new OperatingData(response, 0);
        }

        public async Task<EOLdata> GetDeviceInfosEOL()
        {
            _logger.LogInformation("GetDeviceInfosEOL called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.DEVICEINFO_EOL);
            var response = await Send(telegram);
            CheckSpError(response);
            return new EOLdata(response, 0);
        }

        public async Task<VersionSW> GetDeviceInfosSW()
        {
            _logger.LogInformation("GetDeviceInfosSW called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.DEVICEINFO_SW);
            var response = await Send(telegram);
            CheckSpError(response);
            return new VersionSW(response, 0);
        }

        /// <summary>
        /// Reads error entry.
        /// </summary>
        /// <param name="index">index of error entry, between 0 and 19.</param>
        /// <returns></returns>
        public async Task<ErrorInfo> GetErrorInfo(int index)
        {
            _logger.LogInformation("GetErrorInfo called");
            CheckBtDevice();
            // Only 0 to 19 pass. The index then goes to the drive as a single byte in a combined
            // write-read of the error history table.
            if (index < 0 || index > 19)
                throw new ArgumentOutOfRangeException(nameof(index));

            var data = new byte[] {Convert.ToByte(index)};
            var telegram = _telegramService.CreateWRRDTableTelegram(tabIndex: TabIndex.ERROR_HISTORY, data: data, receiveData: true);
            var response = await Send(telegram);
            CheckSpError(response);
            return new ErrorInfo(response, 0);
        }

        public async Task<uint> GetSpsInput1()
        {
            _logger.LogInformation("GetSpsInput1 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsInput_1);
            var response = await Send(telegram);
            CheckSpError(response);
            // The first four reply bytes are read in the machine's byte order.
            return BitConverter.ToUInt32(response, 0);
        }

        public async Task<bool> SetSpsInput1(uint data)
        {
            _logger.LogInformation("SetSpsInput1 called");
            CheckBtDevice();

            // BitConverter uses machine byte order. On little-endian platforms, 5 becomes {0x05,
            // 0x00, 0x00, 0x00}.
            var byteData = BitConverter.GetBytes(data);
            var telegram = _telegramService.CreateWRTableTelegram(TabIndex.SpsInput_1, byteData);
            // The write is bracketed by Login and Logout, also when Send throws; a drive error
            // reply counts as failure.
            await Login();
            try
            {
                var response = await Send(telegram);
                return !HasError(response);
            }
            finally
            {
                await Logout();
            }
        }

        public async Task<float> GetSpsInput2()
        {
            _logger.LogInformation("GetSpsInput2 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsInput_2);
            var response = await Send(telegram);
            CheckSpError(response);
            // The first four reply bytes are read as a single-precision float.
            return BitConverter.ToSingle(response, 0);
        }

        public async Task<float> GetSpsInput3()
        {
            _logger.LogInformation("GetSpsInput3 called");
            CheckBtDevice();

            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsInput_3);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToSingle(response, 0);
        }

        public async Task<float> GetSpsInput4()
        {
            _logger.LogInformation("GetSpsInput4 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsInput_4);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToSingle(response, 0);
        }

        public async Task<uint> GetSpsOutput1()
        {
            _logger.LogInformation("GetSpsOutput1 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsOutput_1);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToUInt32(response, 0);
        }

        public async Task<float> GetSpsOutput2()
        {
            _logger.LogInformation("GetSpsOutput2 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsOutput_2);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToSingle(response, 0);
        }

        public async Task<float> GetSpsOutput3()
        {
            _logger.LogInformation("GetSpsOutput3 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsOutput_3);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToSingle(response, 0);
        }

        public async Task<float> GetSpsOutput4()
        {
            _logger.LogInformation("GetSpsOutput4 called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.SpsOutput_4);
            var response = await Send(telegram);
            CheckSpError(response);
            return BitConverter.ToSingle(response, 0);
        }

        /// <summary>
        /// Maps a bus command to the 32-bit value written to the control word table. Reset and any
        /// unlisted value both give 0.
        /// </summary>
        private static uint GetControlWord(BusControlWord word)
        {
            switch (word)
            {
                case BusControlWord.Start:
                    return 0x45F;
                case BusControlWord.Stop:
                    return 0x45E;
                case BusControlWord.Reset:
                    return 0x0;
                default:
                    return 0;
            }
        }


        public async Task<Paraset> GetActiveParaSet()
        {
            _logger.LogInformation("GetActiveParaSet called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.ACTPARASET);
            var response = await Send(telegram);

            // On an error reply this returns Paraset.ActValue. Otherwise a first byte of 1 maps to
            // ActValue and every other byte maps to DefValue.
            return HasError(response) ? Paraset.ActValue : response[0] == 1 ? Paraset.ActValue : Paraset.DefValue;
        }

        /// <summary>
        /// Returns the parameter at the given index.
        /// </summary>
        /// <param name="index">Index of the parameter.</param>
        /// <returns>The parameter with the given index</returns>
        public async Task<Parameter> GetParameter(int index)
        {
            _logger.LogInformation("GetParameter called");
            CheckBtDevice();
            // Only negative indices are rejected. Values above 65535 lose their upper bits,
            // because only the low two bytes are sent.
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));

            // Request layout is index low byte, index high byte, read level. For example, index
            // 300 (0x012C) gives {0x2C, 0x01, 0x05}.
            var data = new byte[3];
            data[0] = Convert.ToByte(index & 0xff);
            data[1] = Convert.ToByte((index & 0xff00) >> 8);
            data[2] = Convert.ToByte(PrameterReadUserLvl);

            var telegram = _telegramService.CreateWRRDTableTelegram(tabIndex: TabIndex.PARAMETER, data: data, receiveData: true);
            var response = await Send(telegram);

            // Any reply shorter than 60 bytes, including a two-byte error reply, yields null
            // instead of a Parameter.
            return response.Length < 60 ? null : new Parameter(response, 0);
        }

        /// <summary>
        /// Returns the hmi parameter at the given index.
        /// </summary>
        /// <param name="index">Index of the parameter.</param>
        /// <returns>The hmi parameter with the given index</returns>
        public async Task<Parameter> GetHmiParameter(int index)
        {
            _logger.LogInformation("GetHmiParameter called");
            CheckBtDevice();
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));

            var data = new byte[3];
            data[0] = Convert.ToByte(index & 0xff);
            data[1] = Convert.ToByte((index & 0xff00) >> 8);
            data[2] = Convert.ToByte(PrameterReadUserLvl);

            // Same request layout and null rule as GetParameter, but sent to the HMI parameter
            // table.
            var telegram = _telegramService.CreateWRRDTableTelegram(tabIndex: TabIndex.HMI_PARAMETER, data: data, receiveData: true);
            var response = await Send(telegram);

            return response.Length < 60 ? null : new Parameter(response, 0);
        }

        #endregion

        #region setter

        public async Task<bool> SetParameter(Parameter parameter)
        {
            _logger.LogInformation("SetParameter called");
            CheckBtDevice();
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));
            // The serialised parameter is zero-padded or cut to 61 bytes, and byte 60 carries
            // write level 2. Only the first 60 bytes of ToBytes reach the drive as parameter data.
            var data = parameter.ToBytes();
            Array.Resize(ref data, 61);
            data[60] = Convert.ToByte(PrameterWriteUserLvl);

            // Unlike the parameter reads, receiveData is left at its default here.
            var telegram = _telegramService.CreateWRRDTableTelegram(tabIndex: TabIndex.PARAMETER, data: data);
            _logger.LogInformation(telegram.data.ToDebugString(telegram.size));
            var response = await Send(telegram);
            // Returns false unless the reply is the single byte 0x09.
            if (response.Length != 1 || response[0] != 0x09) return false;
            return true;
        }


        public async Task<bool> SetBusSollwert(float val)
        {
            _logger.LogInformation("SetBusSollwert called");
            CheckBtDevice();

            // Calls Login before the write and makes no Logout call afterwards. The login result
            // is not checked.
            await Login();
            var telegram = _telegramService.CreateWRTableTelegram(tabIndex: TabIndex.BusSollwert,
                data: BitConverter.GetBytes(val));
            var response = await Send(telegram);
            // Success is any one-byte reply, whatever its value.
            return response.Length == 1;
        }

        public async Task<bool> SetBusControlWord(BusControlWord word)
        {
            _logger.LogInformation("SetBusControlWord called");
            CheckBtDevice();

            // The result of Login is ignored. The finally block sends Logout even when Send throws
            // or times out.
            await Login();
            var controlWord = GetControlWord(word);
            var telegram =
                _telegramService.CreateWRTableTelegram(tabIndex: TabIndex.BusControlWord, data: BitConverter.GetBytes(controlWord));
            try
            {
                var response = await Send(telegram);
                return !HasError(response);
            }
            finally
            {
                await Logout();
            }
        }

        #endregion

        #region SelfCom

        /// <summary>
        /// Starts the self communication.
        /// </summary>
        public async Task<bool> StartSelfcom()
        {
            _logger.LogInformation("StartSelfcom called");
            CheckBtDevice();
            // Writes the single byte 0xAA to the self-communication table. Success is exactly the
            // one-byte reply 0x00.
            var telegram = _telegramService.CreateWRRDTableTelegram(tabIndex: TabIndex.SELFCOM, data: new byte[] {0xAA});
            var response = await Send(telegram);
            return response.Length == 1 && response[0] == 0x00;
        }

        #endregion

        /// <summary>
        /// Gives back the digial and analog outputs of the drive.
        /// </summary>
        /// <returns>Outputs of the drive controller</returns>
        public async Task<Outputs> GetOutputs()
        {
            _logger.LogInformation("GetOutputs called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.OUTPUTS);
            var response = await Send(telegram);
            CheckSpError(response);
            return new Outputs(response);
        }

        /// <summary>
        /// Gives back the digial and analog inputs of the drive.
        /// </summary>
        /// <returns>Inputs of the drive controller</returns>
        public async Task<InfoAnalogInOut> GetInfoAnalogInOut()
        {
            _logger.LogInformation("GetInfoAnalogInOut called");
            CheckBtDevice();
            var telegram = _telegramService.CreateRDTableTelegram(TabIndex.INFO_ANALOG_INOUT);
            var response = await Send(telegram);
            CheckSpError(response);
            return new InfoAnalogInOut(response);
        }
        
        public async Task<CustomOperatingData> GetCustomOperatingData()
        {
            _logger.LogInformation("GetCustomOperatingData called");
            CheckBtDevice();

            try
            {
                // The seven tables are read one after another, each with its own Send, in the
                // order written. The replies are not checked for drive error codes.
                return new CustomOperatingData
                {
                    f_soll = await GetFloatFromTabIndex(TabIndex.FrequenzSollwert),
                    drehzahl_u_min = await GetFloatFromTabIndex(TabIndex.DrehzahlIstwert),
                    pid_ist = await GetFloatFromTabIndex(TabIndex.PIDIstwert),
                    pid_soll = await GetFloatFromTabIndex(TabIndex.PIDSollwert),
                    bus_sollwert = await GetFloatFromTabIndex(TabIndex.FeldbusSollwert),
                    bus_steuerwort = await GetBytesFromTabIndex(TabIndex.FeldbusSteuerwort), //controlword, word, 2 bytes
                    bus_statuswort = await GetBytesFromTabIndex(TabIndex.FeldbusStatuswort) //StatWordPayload
                };
            }
            catch (Exception e)
            {
                // Any failure, including a timeout or a missing device during one of the reads, is
                // logged, and the method then returns null instead of a partial result.
                _logger.LogError(e, "Error while getting custom operating data");
            }

            return null;
        }

        /// <summary>
        /// Reads the first four reply bytes as a float through the reply reader, without checking
        /// for a drive error reply.
        /// </summary>
        private async Task<float> GetFloatFromTabIndex(ushort index)
        {
            var telegram = _telegramService.CreateRDTableTelegram(index);
            var response = await Send(telegram);
            var reader = response.GetReader(0, 4);
            return reader.ReadFloat();
        }

        /// <summary>
        /// Returns the raw reply unchecked and unparsed.
        /// </summary>
        private async Task<byte[]> GetBytesFromTabIndex(ushort index)
        {
            var telegram = _telegramService.CreateRDTableTelegram(index);
            return await Send(telegram);
        }

        /// <summary>
        /// Throws NoBluetoothDeviceException when no device is set, and NotConnectedException when
        /// one is set but not connected.
        /// </summary>
        private void CheckBtDevice()
        {
            if (Device == null) throw new NoBluetoothDeviceException();
            if (!Device.IsConnected) throw new NotConnectedException();
        }

        /// <summary>
        /// Builds three observables and subscribes to them only inside the semaphore: the device
        /// send, the DataTransmitted event and a stream of decoded reply frames. The result is the
        /// first decoded frame, emitted once the transmit event has fired and the send task has
        /// finished. A frame that arrives before that is held as the latest value and returned
        /// then. If nothing is emitted within 3000 ms, a TimeoutException is thrown.
        /// </summary>
        private async Task<byte[]> Send((int size, byte[] data) telegram)
        {
            // FromAsync starts Device.Send only when subscribed, which happens inside the
            // semaphore below, so the bytes go out under the lock.
            var simpleResultPosted = Observable.FromAsync(() =>
                Device.Send(telegram.data, 0, telegram.size));

            var dataTransmittedEvent = Observable.FromEventPattern(x => Device.DataTransmitted += x,
                x => Device.DataTransmitted -= x);

            // Received chunks are flattened into single bytes, split into frames at 0x00 bytes by
            // BufferWhile, and frames with fewer than 4 bytes are dropped before ReadTelegram
            // decodes them.
            var resultReceived = Observable
                .FromEventPattern<EventHandler<byte[]>, byte[]>(x => Device.DataReceived += x,
                    x => Device.DataReceived -= x)
                .SelectMany(data => data.EventArgs)
                // Collect the full transmission
                .BufferWhile(b => b != 0x00)
                .Where(cobsedTelegram => cobsedTelegram.Count >= 4)
                // Decode the telegram
                .Select(cobsedTelegram =>
                    _telegramService.ReadTelegram(cobsedTelegram.Count, cobsedTelegram.ToArray()));

            // The finally block releases the semaphore even on a timeout or send failure, so later
            // calls are not blocked.
            await _semaphore.WaitAsync();
            try
            {
                return await resultReceived
                    .CombineLatest(
                        dataTransmittedEvent.CombineLatest(simpleResultPosted, (transmitted, _) => transmitted),
                        (resultMsg, _) => resultMsg)
                    .Timeout(TimeSpan.FromMilliseconds(Timeout)).Take(1);
            }
            finally
            {
                // release the protected section:
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Reads four error tables one after another and returns the values in the same order:
        /// active application, active power, latched application, latched power.
        /// </summary>
        public async Task<(ulong, ulong, ulong, ulong)> GetErrors()
        {
            _logger.LogInformation("GetErrors called");
            CheckBtDevice();

            var actAppl = await GetErrorBitCode(TabIndex.ACT_ERROR_APPL);
            var actPwr = await GetErrorBitCode(TabIndex.ACT_ERROR_POWER);
            var latchAppl = await GetErrorBitCode(TabIndex.LATCH_ERROR_APPL);
            var latchPwr = await GetErrorBitCode(TabIndex.LATCH_ERROR_POWER);

            return (actAppl, actPwr, latchAppl, latchPwr);
        }

        private async Task<ulong> GetErrorBitCode(ushort tabIndex)
        {
            var telegram = _telegramService.CreateRDTableTelegram(tabIndex);
            var response = await Send(telegram);
            
            // Only the first four reply bytes are copied into a zeroed eight-byte buffer, so the
            // upper 32 bits of the result are always 0. For example, {0x01, 0x00, 0x00, 0x00}
            // gives 1. A reply shorter than four bytes makes Array.Copy throw.
            var data = new byte[8];
            Array.Copy(response, 0, data, 0, 4);
            
            return BitConverter.ToUInt64(data, 0);
        }

        public async Task<bool> ConfirmErrors()
        {
            _logger.LogInformation("ConfirmErrors called");
            CheckBtDevice();
            // Writes 1 to the error confirm table. Success here is an empty reply, unlike the
            // one-byte checks of other writes.
            var telegram = _telegramService.CreateWRTableTelegram(tabIndex: TabIndex.ERROR_CONFIRM,
                data: new byte[] {1});
            var response = await Send(telegram);
            return response.Length == 0;
        }

        public Task<bool> Login()
        {
            _logger.LogInformation("Login called");
            CheckBtDevice();
            return Login(LoginPassword);
        }

        /// <summary>
        /// Logout is a login with the logout password, so it goes through the same table-0 write
        /// and the same empty-reply success rule.
        /// </summary>
        public Task<bool> Logout()
        {
            _logger.LogInformation("Logout called");
            CheckBtDevice();
            return Login(LogoutPassword);
        }

        /// <summary>
        /// Encodes the password as ASCII, pads it with zero bytes or truncates it to 7, and writes
        /// it to table 0. For example, "none" becomes n, o, n, e, 0, 0, 0. Success is an empty
        /// reply.
        /// </summary>
        private async Task<bool> Login(string password)
        {
            var pw = Encoding.ASCII.GetBytes(password);
            Array.Resize(ref pw, 7);
            var telegram = _telegramService.CreateWRTableTelegram(tabIndex: 0, data: pw);
            var response = await Send(telegram);
            return response.Length == 0;
        }
    }
}
