/*
 * Turns an 88-byte block into typed values by reading it in order through a DataReader from
 * ParsingUtils.GetReader: nineteen floats, then three 32-bit words that become UMCSSTO and TErrorL
 * objects. The byte layout exists only as the order of the Read calls in the parsing constructor,
 * so reordering, adding or removing a call shifts every later field. ToString then lays the values
 * out one per line with labels and units for display.
 */
using System;
using System.Text;

namespace Evravan.Forms.Models
{
    public class DataFromPs
    {
        #region Properties

        public virtual float ud { get; set; }

        public virtual float un { get; set; }

        public virtual float u_motor { get; set; }

        public virtual float p_zk { get; set; }

        public virtual float id { get; set; }

        public virtual float i_motor { get; set; }

        public virtual float i_sd { get; set; }

        public virtual float i_sq { get; set; }

        public virtual float epower { get; set; }

        public virtual float torque { get; set; }

        public virtual float igbt_temp { get; set; }

        public virtual float innen_temp { get; set; }

        public virtual float motor_temp { get; set; }

        public virtual float f_stator { get; set; }

        public virtual float f_set { get; set; }

        public virtual float n_act_f { get; set; }

        public virtual float f_act_f { get; set; }

        public virtual float f_extern { get; set; }

        public virtual float x_ist { get; set; }

        public virtual UMCSSTO mc_s { get; set; }

        public virtual TErrorL error_w { get; set; }

        public virtual TErrorL error_l { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every property at its default, for filling in by hand.
        /// </summary>
        public DataFromPs()
        {

        }

        public DataFromPs(byte[] data, int startIndex = 0)
        {
            // 88 bytes = 19 floats × 4 bytes (offsets 0–75) + 3 words × 4 bytes (offsets 76–87);
            // the reader advances 4 bytes per call, so this count must change along with the read
            // calls.
            DataReader reader = ParsingUtils.GetReader(data, startIndex, 88);
            ud = reader.ReadFloat();
            un = reader.ReadFloat();
            u_motor = reader.ReadFloat();
            p_zk = reader.ReadFloat();

            id = reader.ReadFloat();
            i_motor = reader.ReadFloat();
            i_sd = reader.ReadFloat();
            i_sq = reader.ReadFloat();

            epower = reader.ReadFloat();
            torque = reader.ReadFloat();

            igbt_temp = reader.ReadFloat();
            innen_temp = reader.ReadFloat();
            motor_temp = reader.ReadFloat();

            f_stator = reader.ReadFloat();
            f_set = reader.ReadFloat();

            n_act_f = reader.ReadFloat();
            f_act_f = reader.ReadFloat();
            f_extern = reader.ReadFloat();
            x_ist = reader.ReadFloat();

            // The word is read as a uint, then BitConverter.GetBytes turns it back into 4 bytes in
            // the machine's byte order, and the UMCSSTO constructor parses those bytes from offset
            // 0.
            mc_s = new UMCSSTO(BitConverter.GetBytes(reader.ReadUInt32()), 0);
            // error_w and error_l share the TErrorL layout but take separate words: error_w at
            // offset 80, error_l at 84.
            error_w = new TErrorL(BitConverter.GetBytes(reader.ReadUInt32()), 0);
            error_l = new TErrorL(BitConverter.GetBytes(reader.ReadUInt32()), 0);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Blank lines split the output into groups (voltages and DC-link current, motor currents
        /// and power, temperatures and frequencies, rotor values, state, errors); floats use the
        /// current culture's default formatting, and mc_s and the error words print through their
        /// own ToString.
        /// </summary>
        public override string ToString()
        {
            return
                $"DC-Link Voltage: {ud} V\n" +
                $"rectifiedinput voltage: {un} V\n" +
                $"absolute motor voltage: {u_motor} V\n" +
                $"DC-Link power; {p_zk} W\n" +
                $"DC-Link current: {id} A\n" +
                $"\n" +
                $"absolute motor current: {i_motor} A\n" +
                $"absolute field building current: {i_sd} A\n" +
                $"absolute torque building current: {i_sq} A\n" +
                $"electrical motor power: {epower} A\n" +
                $"motor torque: {torque} Nm\n" +
                $"\n" +
                $"IGBT temperature: {igbt_temp} °C\n" +
                $"interior temperature: {innen_temp} °C\n" +
                $"motor temperature: {motor_temp} °C\n" +
                $"statorfrequency: {f_stator} Hz\n" +
                $"frequency set value \"after ramp\": {f_set} Hz\n" +
                $"\n" +
                $"mechanical rotorspeed [rpm] (filtered): {n_act_f} Hz\n" +
                $"electrical rotorfrequency (filtered): {f_act_f} Hz\n" +
                $"external measured mechanical frequency: {f_extern} Hz\n" +
                $"define angle oder position ??: {x_ist} dig\n" +
                $"\n" +
                $"motion control state: {mc_s}\n" +
                $"\n" +
                $"latest error code: {error_w}\n" +
                $"latest error code (latched): {error_l}";
        }

        #endregion
    }
}
