/*
 * Maps an application type to a fixed hardware description. Each variant is a single static
 * ControllerTypeInfo built once and shared. GetInfo therefore returns the same instance on every
 * call, and setting a property on it changes it for every later caller. Any ApplType value not
 * listed in the switch falls back to Standard.
 */
using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    public class ControllerTypeService : IControllerTypeService
    {
        /// <summary>
        /// Also returned for every unlisted application type.
        /// </summary>
        private static readonly ControllerTypeInfo Standard = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 4,
            AnalogIn = 2,
            DigitalOut = 2,
            Relais = 2,
            AnalogOut = 1,
            HasPoti = true,
            HasFolientastatur = false,
            StoIn = 0,
            HasSpsInputOutput = true
        };

        /// <summary>
        /// Fewer inputs and outputs than Standard, no relays or analog output, and
        /// HasFolientastatur set.
        /// </summary>
        private static readonly ControllerTypeInfo Basic = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 2,
            AnalogIn = 1,
            DigitalOut = 1,
            Relais = 0,
            AnalogOut = 0,
            HasPoti = true,
            HasFolientastatur = true,
            StoIn = 0,
            HasSpsInputOutput = true
        };

        /// <summary>
        /// Identical to Basic except for one relay.
        /// </summary>
        private static readonly ControllerTypeInfo Alpha = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 2,
            AnalogIn = 1,
            DigitalOut = 1,
            Relais = 1,
            AnalogOut = 0,
            HasPoti = true,
            HasFolientastatur = true,
            StoIn = 0,
            HasSpsInputOutput = true
        };

        /// <summary>
        /// The only variant with StoIn above zero; compared with Standard it has no relays and sets
        /// HasFolientastatur.
        /// </summary>
        private static readonly ControllerTypeInfo StoSicherheit = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 4,
            AnalogIn = 2,
            DigitalOut = 2,
            Relais = 0,
            AnalogOut = 1,
            HasPoti = true,
            HasFolientastatur = true,
            StoIn = 2,
            HasSpsInputOutput = true
        };

        /// <summary>
        /// Same counts as Standard; the two differ only in HasFolientastatur.
        /// </summary>
        private static readonly ControllerTypeInfo StdMitFolie = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 4,
            AnalogIn = 2,
            DigitalOut = 2,
            Relais = 2,
            AnalogOut = 1,
            HasPoti = true,
            HasFolientastatur = true,
            StoIn = 0,
            HasSpsInputOutput = true
        };

        /// <summary>
        /// All counts are zero, and HasPoti, HasFolientastatur and HasSpsInputOutput are false;
        /// only HasEnableHw stays true.
        /// </summary>
        private static readonly ControllerTypeInfo IltMmNone = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 0,
            AnalogIn = 0,
            DigitalOut = 0,
            Relais = 0,
            AnalogOut = 0,
            HasPoti = false,
            HasFolientastatur = false,
            StoIn = 0,
            HasSpsInputOutput = false
        };

        /// <summary>
        /// Like IltMmNone in its flags, but with 3 digital inputs, 1 analog input and 1 digital
        /// output.
        /// </summary>
        private static readonly ControllerTypeInfo IltMm20 = new ControllerTypeInfo
        {
            HasEnableHw = true,
            DigitalIn = 3,
            AnalogIn = 1,
            DigitalOut = 1,
            Relais = 0,
            AnalogOut = 0,
            HasPoti = false,
            HasFolientastatur = false,
            StoIn = 0,
            HasSpsInputOutput = false
        };

        /// <summary>
        /// For example, ApplType.SICHERHEIT yields StoSicherheit, whose StoIn is 2.
        /// </summary>
        public ControllerTypeInfo GetInfo(ApplType applType)
        {
            switch (applType)
            {
                case ApplType.STANDARD:
                    return Standard;
                case ApplType.BASIC:
                    return Basic;
                case ApplType.ALPHA:
                    return Alpha;
                case ApplType.SICHERHEIT:
                    return StoSicherheit;
                case ApplType.STD_FOLIE:
                    return StdMitFolie;
                case ApplType.ILT_MM_None:
                    return IltMmNone;
                case ApplType.ILT_MM20:
                    return IltMm20;
                default:
                    return Standard;
            }
        }
    }
}
