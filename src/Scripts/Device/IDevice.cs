/*
 * A device's setup step and its download size, "hd" or "sd" in AndroidDevice.
 */
namespace Scripts.Device
{
    public interface IDevice
    {
        void Setup();

        string GetDownloadSize();
    }
}
