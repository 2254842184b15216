/*
 * Builds the game's UI in one pass. The constructor finds the "CanvasUI" object, instantiates each
 * listed layout prefab from Resources/UI under it, registers all UI sprites with TextureManager,
 * sends OnShowMap and ends the state. All of this runs synchronously inside the constructor, so
 * the state has already ended when the constructor returns.
 */
using GameKit.Graphics;
using GameKit.Logging;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Scripts.Game
{
    public class LoadState : StateBase
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly GameObject parent;

        public LoadState(StateManager manager, Action onEndAction)
            : base(manager, onEndAction)
        {
            log.Method();

            parent = GameObject.Find("CanvasUI");

            LoadUserInterface();
        }
        
        /// <summary>
        /// Each layout becomes the canvas's last child in this order, and later children draw over
        /// earlier ones, so the HUDs and dialogs listed after "map" sit above it.
        /// </summary>
        private void LoadUserInterface()
        {
            LoadLayout("map");
            LoadLayout("balloonhelp");
            LoadLayout("finale");
            LoadLayout("dialog-welcome");
            LoadLayout("dialog-sceneenter");
            LoadLayout("dialog-scenefail");
            LoadLayout("dialog-scenehelp");
            LoadLayout("dialog-options");
            LoadLayout("dialog-credits");
            LoadLayout("dialog-help");
            LoadLayout("dialog-cart");
            LoadLayout("dialog-internetconnection");
            LoadLayout("hud_pause");
            LoadLayout("hud_scene");
            LoadLayout("dialog-confirmation");
            LoadLayout("dialog-sceneunlocked");
            LoadLayout("dialog-scenecomplete");
            
            // Sprites are keyed by name; two sprites under UI with the same name make ToDictionary
            // throw.
            TextureManager.Load(Resources.LoadAll<Sprite>("UI").ToDictionary(sprite => sprite.name));

            // In BeginState this message starts ShowMap, which fades out and removes the title
            // screens.
            messageService.Send("OnShowMap");

            StateEnd();
        }

        private void LoadLayout(string fileName)
        {
            // A name with no CanvasGroup prefab yields null and is skipped without error.
            var prefab = Resources.Load(string.Format("UI/{0}", fileName), typeof(CanvasGroup))
                as CanvasGroup;

            if (prefab != null)
            {
                var layout = UnityEngine.Object.Instantiate(prefab);
                // SetParent keeps the world transform, which can change the local scale. The scale
                // is therefore reset, and the anchors and offsets are stretched so the layout
                // fills its parent exactly.
                layout.transform.SetParent(parent.transform);

                var rectTransform = layout.GetComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.localScale = Vector3.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }
        }
    }
}
