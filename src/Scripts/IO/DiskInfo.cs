/*
 * Reports disk sizes; the total is always 0 and the free space comes from Unity's cache.
 */
using UnityEngine;

namespace Scripts.IO
{
    public class DiskInfo
    {
        public static ulong GetTotalSize()
        {
            return 0;
        }

        public static ulong GetTotalFreeSpace()
        {
            // Unity's free cache space is converted to an unsigned value.
            return (ulong)Caching.spaceFree;
        }
    }
}
