/*
 * Plain container of settable operating values, five floats and the two byte arrays bus_steuerwort
 * and bus_statuswort; nothing here fills or checks them, and the arrays start null.
 */
namespace Evravan.Forms.Models
{
    public class CustomOperatingData
    {
        public virtual float f_soll { get; set; }

        public virtual float drehzahl_u_min { get; set; }

        public virtual float pid_ist { get; set; }

        public virtual float pid_soll { get; set; }

        public virtual float bus_sollwert { get; set; }

        public virtual byte[] bus_steuerwort { get; set; }

        public virtual byte[] bus_statuswort { get; set; }
    }
}
