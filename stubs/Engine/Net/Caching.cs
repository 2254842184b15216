// Stands in for UnityEngine.Caching: bundles kept on disk under GAME_DATA_DIR/cache/<url file name>/<version>.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }
        /// <summary>
        /// Nothing in this stub deletes bundles left unused this long, as Unity's cache does.
        /// </summary>
        public static int expirationDelay { get; set; } = 12960000;
        public static long maximumAvailableDiskSpace { get; set; } = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Root))).AvailableFreeSpace;
        public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

        public static long spaceOccupied
        {
            get { return Directory.Exists(Root) ? new DirectoryInfo(Root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0; }
        }

        private static string Root { get { return Path.Combine(Application.persistentDataPath, "cache"); } }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(PathOf(url, version));
        }

        public static bool MarkAsUsed(string url, int version)
        {
            var path = PathOf(url, version);
            if (!File.Exists(path))
            {
                return false;
            }
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
            return true;
        }

        /// <summary>
        /// This stub always returns true, while Unity returns false when the cache is in use.
        /// </summary>
        public static bool CleanCache()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            return true;
        }

        // As in Unity the key is the URL's file name, so "beach.scene" and "http://host/v1/beach.scene" match.
        internal static string PathOf(string url, int version)
        {
            return Path.Combine(Root, Path.GetFileName(url.Split('?')[0]), version.ToString());
        }
    }
}
