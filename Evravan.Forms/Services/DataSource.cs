/*
 * Origin of the twin's data, with values 0 to 2; IDriveControlTwin exposes it as DataSource.
 */
namespace Evravan.Forms.Services
{
    public enum DataSource
    {
        Device,
        File,
        Demo
    }
}
