/*
 * Holds the Name, Texture and UnlockAt values for a scene button; the constructor sets them, they
 * stay writable afterwards, and nothing here checks them.
 */
using GameKit.DependencyInjection;
using GameKit.IO;
using GameKit.Logging;
using GameKit.Services;
using GameKit.Component;
using Scripts.Game;

using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class SceneButtonInfo
    {
        #region Constructor/Destructor

        public SceneButtonInfo(string name, int unlockAt, string texture)
        {
            this.Name = name;
            this.UnlockAt = unlockAt;
            this.Texture = texture;
        }

        #endregion

        #region Public Properties

        public string Name { get; set; }

        public string Texture { get; set; }

        public int UnlockAt { get; set; }

        #endregion
    }
}
