using System;

namespace GameKit.IO
{
    public class UpdateProgressEventArgs : EventArgs
    {
        /// <summary>
        /// From 0 to 1.
        /// </summary>
        public float Progress { get; set; }
    }
}
