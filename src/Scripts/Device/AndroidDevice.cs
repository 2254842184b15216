using GameKit.Logging;
using System.Reflection;
using UnityEngine;

namespace Scripts.Device
{
    public class AndroidDevice : IDevice
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Setup()
        {
            log.Method();
        }

        /// <summary>
        /// Reports "hd" when the maximum texture size is exactly 4096 or the graphics version
        /// string contains "3." (OpenGL ES 3), otherwise "sd".
        /// </summary>
        public string GetDownloadSize()
        {
            if (SystemInfo.maxTextureSize == 4096 || SystemInfo.graphicsDeviceVersion.Contains("3."))
            {
                return "hd";
            }

            return "sd";
        }
    }
}
