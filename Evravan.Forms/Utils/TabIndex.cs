/*
 * Table index numbers for device data, kept as ushort so they fit the ushort index of
 * ITelegramService's table telegrams. The constants are not in value order, and every value is
 * distinct, so check for a clash before adding one.
 */
namespace Evravan.Forms.Utils
{
    public static class TabIndex
    {
        public const ushort INFO_ANALOG_INOUT = 115;
        public const ushort OUTPUTS = 114;
        public const ushort PARAMETER = 9;
        public const ushort HMI_PARAMETER = 90;
        public const ushort CONVERTERSTATUS = 88;
        public const ushort MODULE = 179;
        public const ushort PROCESS_APPLIKATION = 66;
        public const ushort PROCESS_POWER = 68;
        public const ushort DEVICEINFO_OPERATINGDATA = 85;
        public const ushort DEVICEINFO_EOL = 2;
        public const ushort DEVICEINFO_SW = 89;
        /// <summary>
        /// The power and application error tables do not pair up numerically: active is 118 and
        /// 141, latched is 119 and 117.
        /// </summary>
        public const ushort ACT_ERROR_POWER = 118;
        public const ushort ACT_ERROR_APPL = 141;
        public const ushort LATCH_ERROR_POWER = 119;
        public const ushort LATCH_ERROR_APPL = 117;
        public const ushort ERROR_HISTORY = 116;
        public const ushort ERROR_CONFIRM = 133;
        public const ushort SELFCOM = 121;
        public const ushort ACTPARASET = 194;
        public const ushort FrequenzSollwert = 78;
        public const ushort DrehzahlIstwert = 158;
        public const ushort PIDIstwert = 138;
        public const ushort PIDSollwert = 139;
        public const ushort FeldbusSollwert = 184;

        /// <summary>
        /// Fieldbus control word 185 directly follows fieldbus setpoint 184.
        /// </summary>
        public const ushort FeldbusSteuerwort = 185;
        public const ushort FeldbusStatuswort = 152;

        public const ushort BusSollwert = 108;
        public const ushort BusControlWord = 186;

        //New signal input/output in Parameter renewal drift.
        public const ushort SpsOutput_1 = 165;
        /// <summary>
        /// SPS outputs run from 165 to 168 and inputs from 169 to 171, with input 4 at 173 rather
        /// than 172.
        /// </summary>
        public const ushort SpsOutput_2 = 166;
        public const ushort SpsOutput_3 = 167;
        public const ushort SpsOutput_4 = 168;
        public const ushort SpsInput_1 = 169;
        public const ushort SpsInput_2 = 170;
        public const ushort SpsInput_3 = 171;
        public const ushort SpsInput_4 = 173;
    }
}
