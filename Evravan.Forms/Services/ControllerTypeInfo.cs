/*
 * Describes one controller variant's hardware: which optional features it has and how many inputs
 * and outputs of each kind. ControllerTypeService holds one fixed instance per application type.
 */
namespace Evravan.Forms.Services
{
	public class ControllerTypeInfo
	{
		public virtual bool HasEnableHw { get; set; }
		public virtual bool HasPoti { get; set; }
		public virtual bool HasFolientastatur { get; set; }
		public virtual int DigitalIn { get; set; }
		public virtual int AnalogIn { get; set; }
		public virtual int AnalogOut { get; set; }
		public virtual int DigitalOut { get; set; }
		public virtual int Relais { get; set; }
		public virtual int StoIn { get; set; }
		public virtual bool HasSpsInputOutput { get; set; }
	}
}
