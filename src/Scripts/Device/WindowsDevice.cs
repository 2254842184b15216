/*
 * Windows implementation of IDevice: Setup does nothing, and the download size is "hd" when the
 * maximum texture size is exactly 4096 or the graphics version contains "3.", otherwise "sd".
 */
using System;
using System.Linq;

using UnityEngine;

namespace Scripts.Device
{
    public class WindowsDevice : IDevice
    {
        public void Setup()
        {
        }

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
