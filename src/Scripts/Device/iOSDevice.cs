/*
 * iOS implementation of IDevice whose Setup only logs and whose download size depends on texture
 * size alone.
 */
using GameKit.Logging;
using System;
using System.Reflection;
using UnityEngine;

namespace Scripts.Device
{
    public class iOSDevice : IDevice
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string downloadSize = "hd";
        
        public void Setup()
        {
            log.Method();
        }

        /// <summary>
        /// downloadSize starts as "hd" and nothing here changes it, so the result is "hd" only when
        /// the maximum texture size is exactly 4096; 2048 gives "sd".
        /// </summary>
        public string GetDownloadSize()
        {
            if (downloadSize.Equals("hd"))
            {
                if (SystemInfo.maxTextureSize == 4096)
                {
                    return "hd";
                }

                return "sd";
            }
            
            return downloadSize;
        }
    }
}
