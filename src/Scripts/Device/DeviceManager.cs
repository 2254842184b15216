/*
 * Picks a platform-specific IDevice once in Start and answers download-size queries through it.
 * When no device matches the platform, it falls back to its own texture-size and graphics-version
 * check. GetDownloadSize relies on Start having run; until then it takes the fallback path.
 */
using GameKit.MonoBehaviour;
using UnityEngine;

namespace Scripts.Device
{
    public class DeviceManager : MonoBehaviourSingleton<DeviceManager>
    {
        private IDevice device;
        
        public void Start()
        {
            device = GetDevice();
            if (device != null)
            {
                device.Setup();
            }
        }

        /// <summary>
        /// Returns "hd" or "sd". With no device, a maximum texture size of exactly 4096, or a
        /// graphics version string containing "3.", gives "hd"; 8192 with no "3." in the version
        /// gives "sd".
        /// </summary>
        public string GetDownloadSize()
        {
            if (device != null)
            {
                return device.GetDownloadSize();    
            }

            if (SystemInfo.maxTextureSize == 4096 || SystemInfo.graphicsDeviceVersion.Contains("3."))
            {
                return "hd";
            }
            
            return "sd";
        }

        private IDevice GetDevice()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return new iOSDevice();
            }

            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return new WindowsDevice();
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                return new AndroidDevice();
            }

            // The Windows editor gets the same AndroidDevice type as Android players, so editor
            // runs follow its download-size rules.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return new AndroidDevice();
            }

            // Any other platform yields null, so Start skips Setup and GetDownloadSize uses its
            // own check.
            return null;
        } 
    }
}
