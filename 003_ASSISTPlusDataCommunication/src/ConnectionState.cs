/*
 * Lists the link states to a device: negative values mark incompatible or sleeping devices, zero
 * means not connected, and Connecting through Synchronizing count up from one.
 */
namespace ASSIST_Plus.Data.Communication
{
    public enum ConnectionState
    {
        VialabIncompatible = -4,
        FirmwareIncompatible = -3,
        DeviceIncompatible = -2,
        GoingToSleep = -1,
        NotConnected = 0,
        Connecting,
        Connected,
        Writing,
        Busy,
        Error,
        Synchronizing
    }
}
