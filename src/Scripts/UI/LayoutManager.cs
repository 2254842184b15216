/*
 * Keeps registered layouts in three name-keyed maps, one each for dialogs, screens and huds,
 * filled by AddLayout and read by the Get methods.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.IO;
using GameKit.Services;
using GameKit.Component;
using System;
using Scripts.Game;

using Scripts.UI;

namespace Scripts.UI
{
    public class LayoutManager : ILayoutManager
    {
        private readonly Dictionary<string, Dialog> dialogCache = new Dictionary<string, Dialog>();
        private readonly Dictionary<string, Hud> hudCache = new Dictionary<string, Hud>();
        private readonly Dictionary<string, Screen> screenCache = new Dictionary<string, Screen>();

        public void AddLayout(Layout layout)
        {
            Dialog dialog = layout as Dialog;

            if (dialog != null)
            {
                // Unity appends "(Clone)" to instantiated objects, so "dialog-confirmation(Clone)"
                // is stored as "dialog-confirmation". Dictionary.Add throws if that name is
                // already registered.
                this.dialogCache.Add(dialog.name.Replace("(Clone)", string.Empty), dialog);
            }

            Screen screen = layout as Screen;

            if (screen != null)
            {
                this.screenCache.Add(screen.name.Replace("(Clone)", string.Empty), screen);
            }

            Hud hud = layout as Hud;

            if (hud != null)
            {
                this.hudCache.Add(hud.name.Replace("(Clone)", string.Empty), hud);
            }
        }

        public Dialog GetDialog(string id)
        {
            // The indexer throws KeyNotFoundException for an unregistered id rather than returning
            // null.
            return this.dialogCache[id];
        }

        public Screen GetScreen(string id)
        {
            return this.screenCache[id];
        }

        public Hud GetHud(string id)
        {
            return this.hudCache[id];
        }
    }
}
