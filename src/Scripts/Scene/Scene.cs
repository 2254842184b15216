/*
 * Drives a downloaded item-finding scene. It builds the download URL, instantiates the scene asset
 * bundle under itself, loads locale and level settings and picks a game mode, then reacts to
 * gameplay messages with sounds, particles and item state changes. Handlers are registered by
 * message name in Start. Items and Sets come from the SceneBundle in the downloaded asset, so
 * members that read them need OnSceneDownloadedAction to have run first. Effects are parented to
 * an item, to the scene itself or to the CameraUI object, and that choice decides whether Unload
 * or PauseScene removes them.
 */
using Scripts.Device;
using Scripts.Game;
using GameKit.DependencyInjection;
using GameKit.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Scripts.Locale;
using Scripts.Misc;
using Scripts.Spline;
using GameKit;
using UnityEngine;
using UnityEngine.UI;
using GameKit.IO;
using GameKit.UnityExtensions;
using GameKit.MonoBehaviour;
using GameKit.Component;
using GameKit.Logging;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Scripts.Scene
{
    public class Scene : MonoBehaviourSingleton<Scene>
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string baseUrl;
        public GameObject hintParticlePrefab;
        public Text info;
        public GameObject itemFoundParticlePrefab;
        public GameObject itemListParticlePrefab;
        public GameObject itemListSilhouettePrefab;
        public GameObject missClickParticlePrefab;
        public GameObject shieldFoundParticlePrefab;
        public GameObject splineToShieldPrefab;
        public GameObject tipParticlePrefab;
        public GameObject trailPrefab;
        /// <summary>
        /// Game mode instances are created lazily by GetGameMode and cached here, one per mode, so
        /// SetupGameMode can unregister whichever ones exist.
        /// </summary>
        private IGameMode blitzGameMode;
        private GameObject cameraUI;
        private IMessageService messageService;
        private IGameMode relaxedGameMode;

        private SceneBundle sceneBundle;
        private IGameMode unlimitedGameMode;

        /// <summary>
        /// Most recently spawned hint effect; OnHintItemFound compares the item held by its
        /// ItemHint with the item just found.
        /// </summary>
        private GameObject hintParticle;

        /// <summary>
        /// Shared generator for the random pick in GetItemForTip.
        /// </summary>
        protected readonly System.Random random = new System.Random();

        public string SceneName { get; set; }

        /// <summary>
        /// Appends to the inspector value rather than replacing it, so it must run once per
        /// instance: a debug build on Unity 5 turns a base of X into X-dev/unity5, and any other
        /// Unity version gets /unity4 instead.
        /// </summary>
        public void Awake()
        {
            cameraUI = GameObject.Find("CameraUI");

            if (Debug.isDebugBuild)
            {
                baseUrl += "-dev";
            }

            if (Application.unityVersion.StartsWith("5"))
            {
                baseUrl += "/unity5";
            }
            else
            {
                baseUrl += "/unity4";
            }
        }

        /// <summary>
        /// Handlers are keyed by message name; the typed ones receive the sent payload, while
        /// EnableItems and OnMissClick take object and cast it themselves.
        /// </summary>
        public void Start()
        {
            messageService = IoC.Resolve<IMessageService>();
            messageService.Register<Item>("OnItemClicked", OnItemClicked);
            messageService.Register<Item>("OnHintItemFound", OnHintItemFound);
            messageService.Register<SpecialItem1>("OnSpecialItemClicked", OnSpecialItemClicked);
            messageService.Register<HiddenItem>("OnHiddenItemClicked", OnHiddenItemClicked);
            messageService.Register<Item>("ShowHintItem", OnShowHintItem);
            messageService.Register<Item>("ShowTip", OnShowTip);
            messageService.Register<object>("EnableItems", EnableItems);
            messageService.Register("ReturnToMapEnd", ReturnToMapEnd);
            messageService.Register("OnSceneComplete", OnSceneComplete);
            messageService.Register("OnSceneOutOfTime", OnSceneOutOfTime);
            messageService.Register("PauseScene", PauseScene);
            messageService.Register<object>("OnMissClick", OnMissClick);
        }

        /// <summary>
        /// Valid only after OnSceneDownloadedAction has assigned sceneBundle; before that the
        /// getter dereferences null.
        /// </summary>
        public List<Item> Items
        {
            get { return sceneBundle.Items; }
        }

        public List<Set> Sets
        {
            get { return sceneBundle.Sets; }
        }

        /// <summary>
        /// Destroys every child, which includes the instantiated bundle and the effects parented to
        /// the scene, then releases unreferenced assets and empties the object pool so pooled
        /// effects from this scene are not reused.
        /// </summary>
        public void Unload()
        {
            LogEx.Method(log);

            for (var t = 0; t < transform.childCount; t++)
            {
                Destroy(transform.GetChild(t).gameObject);
            }

            Resources.UnloadUnusedAssets();
            ObjectPool.Clear();
        }

        public void LoadScene(string sceneName)
        {
            // SceneName is set before the download starts because the callback reads it for
            // locale, level and game mode.
            SceneName = sceneName;
            DownloadHelper.LoadFromCacheOrDownload(GetUrl(), sceneName, OnSceneDownloadedAction);
        }

        /// <summary>
        /// Builds baseUrl/runtimeFolder/size, with the size chosen by the device manager, and logs
        /// the device's maximum texture size and graphics version along the way.
        /// </summary>
        public string GetUrl()
        {
            LogEx.MethodFormat(log, "SystemInfo.maxTextureSize {0} SystemInfo.graphicsDeviceVersion {1}",
                SystemInfo.maxTextureSize, SystemInfo.graphicsDeviceVersion);

            var size = DeviceManager.Instance.GetDownloadSize();
            return string.Format("{0}/{1}/{2}", baseUrl, DownloadHelper.GetRuntimeFolder(), size);
        }

        /// <summary>
        /// Returns the first hidden item that is still selectable and not yet found, hinted or
        /// tipped, or null if none; GetSpecialItem1 applies the same filter to special items.
        /// </summary>
        public HiddenItem GetHiddenItem()
        {
            return Items.OfType<HiddenItem>().FirstOrDefault(item => item.IsSelectable && !item.IsFound && !item.IsHint && !item.IsTip);
        }

        public SpecialItem1 GetSpecialItem1()
        {
            return Items.OfType<SpecialItem1>().FirstOrDefault(item => item.IsSelectable && !item.IsFound && !item.IsHint && !item.IsTip);
        }

        /// <summary>
        /// Only items that belong to a set are candidates, filtered as above; random.Next excludes
        /// its upper bound, so with 4 candidates the index is 0 to 3, and null comes back when
        /// nothing qualifies.
        /// </summary>
        public Item GetItemForTip()
        {
            var items = Sets.SelectMany(set => set.Items.Where(item => item.IsSelectable && !item.IsFound && !item.IsHint && !item.IsTip)).ToList();
            return items.Any() ? items.ElementAt(random.Next(0, items.Count())) : null;
        }
        
        protected void RemoveSpecialItems(IEnumerable<SpecialItem1> specialItems)
        {
            foreach (var specialItem in specialItems)
            {
                specialItem.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys the GameObject of every particle system under CameraUI, which includes the
        /// item-list effects spawned by OnItemClicked.
        /// </summary>
        private void PauseScene()
        {
            var particleSystems = cameraUI.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in particleSystems)
            {
                Destroy(particleSystem.gameObject);
            }
        }

        private void OnSceneOutOfTime()
        {
            EnableItems(false);
        }

        /// <summary>
        /// The steps run in a fixed order: the bundle's Items and Sets must exist before anything
        /// reads them, and SceneLevels must be loaded before the pre-spawn below, which picks its
        /// prefab by SceneLevels.ItemMode.
        /// </summary>
        private IEnumerator OnSceneDownloadedAction(AssetBundle assetBundle)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // Parenting to the scene lets Unload destroy the whole scene; a main asset that is not
            // a GameObject stops the coroutine with an exception.
            var go = Instantiate(assetBundle.mainAsset) as GameObject;
            if (go == null)
            {
                throw new NullReferenceException();
            }
            go.transform.SetParent(transform);
            stopwatch.Stop();
            log.DebugFormat("Instantiate took {0}", stopwatch.Elapsed);
            stopwatch.Reset();
            
            stopwatch.Start();
            sceneBundle = go.GetComponent<SceneBundle>();
            sceneBundle.Init();
            info.text = sceneBundle.info;
            stopwatch.Stop();
            log.DebugFormat("sceneBundle.Init took {0}", stopwatch.Elapsed);
            stopwatch.Reset();            

            stopwatch.Start();
            var locale = GameObject.Find("SceneLocale").GetComponent<Locale.Locale>();
            yield return StartCoroutine(locale.LoadAsync(assetBundle, SceneName));
            stopwatch.Stop();
            log.DebugFormat("locale.Load took {0}", stopwatch.Elapsed);
            // Reset zeroes the weightings and blitz time but not ItemCount or ItemMode, so when no
            // level data is found those two keep the previous scene's values.
            SceneLevels.Reset();
            yield return StartCoroutine(SceneLevels.LoadLevelAsync(SceneName, PlayerData.GetGameMode(SceneName)));

            // Special and hidden items are deactivated here, before the game mode receives the
            // same lists in SetupGameMode.
            RemoveSpecialItems(Items.OfType<SpecialItem1>().ToList());
            RemoveHiddenItems(Items.OfType<HiddenItem>().ToList());

            SetupGameMode(GetGameMode(PlayerData.GetGameMode(SceneName)));
            PinchZoom.Reset();

            // Two instances of each effect go into the pool ahead of the first found item.
            ObjectPool.PreSpawn(itemFoundParticlePrefab, 2);
            ObjectPool.PreSpawn(SceneLevels.ItemMode == ItemMode.Silhouette ? itemListSilhouettePrefab : itemListParticlePrefab, 2);

            // Sent only after all of the above, including both awaited loads.
            messageService.Send("OnSceneDownloaded");
        }

        private void OnSceneComplete()
        {
            PinchZoom.SetIsEnabled(false);
            EnableItems(false);
        }

        /// <summary>
        /// ItemListComplete is sent before Unload destroys the scene's children.
        /// </summary>
        private void ReturnToMapEnd()
        {
            messageService.Send("ItemListComplete");
            Unload();
        }

        /// <summary>
        /// The payload must be a boxed bool, and only selectable items are touched;
        /// OnSceneOutOfTime and OnSceneComplete pass false.
        /// </summary>
        private void EnableItems(object isEnabled)
        {
            foreach (var item in Items.Where(item => item.IsSelectable))
            {
                item.SetIsEnabled((bool) isEnabled);
            }
        }
        
        /// <summary>
        /// Any value other than Unlimited or Blitz falls back to the relaxed mode; each mode's
        /// instance is built once and reused for later scenes.
        /// </summary>
        private IGameMode GetGameMode(GameMode gameMode)
        {
            if (gameMode == GameMode.Unlimited)
            {
                return unlimitedGameMode ?? (unlimitedGameMode = new UnlimitedGameMode());
            }
            if (gameMode == GameMode.Blitz)
            {
                return blitzGameMode ?? (blitzGameMode = new BlitzGameMode());
            }
            return relaxedGameMode ?? (relaxedGameMode = new RelaxedGameMode());
        }
        
        private void RemoveHiddenItems(IEnumerable<HiddenItem> hiddenItems)
        {
            foreach (var hiddenItem in hiddenItems)
            {
                hiddenItem.SetActive(false);
            }
        }

        /// <summary>
        /// Every cached mode, the chosen one included, is unregistered before the chosen one
        /// registers again, so only one mode's message handlers stay active after a scene loads.
        /// </summary>
        private void SetupGameMode(IGameMode gameMode)
        {
            if (relaxedGameMode != null)
            {
                relaxedGameMode.UnregisterMessageEvents();
            }
            if (blitzGameMode != null)
            {
                blitzGameMode.UnregisterMessageEvents();
            }
            if (unlimitedGameMode != null)
            {
                unlimitedGameMode.UnregisterMessageEvents();
            }

            if (gameMode != null)
            {
                // The chain hands the bundle's sets to the mode; the special and hidden item lists
                // follow afterwards.
                gameMode.RegisterMessageEvents()
                    .Filter(Sets)
                    .Select()
                    .Setup();

                gameMode.SetupSpecialItems(Items.OfType<SpecialItem1>().ToList());
                gameMode.SetupHiddenItems(Items.OfType<HiddenItem>().ToList());
            }
        }

        /// <summary>
        /// Speeds the current hint effect to ten times normal playback when the item it marks is
        /// found; any other item leaves it unchanged.
        /// </summary>
        private void OnHintItemFound(Item item)
        {
            if (hintParticle != null &&
                hintParticle.GetComponent<global::Scene.ItemHint>().item.Equals(item))
            {
                hintParticle.GetComponent<ParticleHint>().SetPlaybackSpeed(10f);
                return;
            }
        }

        private void OnShowHintItem(Item item)
        {
            LogEx.Method(log, item);
            messageService.Send("PlaySfx", "hint");
            PinchZoom.PanToPosition(item.transform.position);

            if (hintParticlePrefab != null)
            {
                // IsHint is set only when a hint effect can be spawned, and it keeps the item out
                // of the hidden, special and tip lookups above.
                item.IsHint = true;

                hintParticle = ObjectPool.Spawn(hintParticlePrefab, item.transform.position, Quaternion.identity);

                if (hintParticle != null)
                {
                    // With worldPositionStays false, the spawn position is kept as a local offset
                    // from the scene.
                    hintParticle.transform.SetParent(transform, false);
                    hintParticle.SetActive(true);
                    hintParticle.GetComponent<global::Scene.ItemHint>().item = item;
                    hintParticle.GetComponent<ParticleHint>().SetPlaybackSpeed(1f);
                }
            }
        }

        private void OnSpecialItemClicked(SpecialItem1 item)
        {
            LogEx.Method(log, item);
            messageService.Send("PlaySfx", "itemFound");

            // The shield effect removes itself after 2.5 seconds; the trail stays on the item and
            // is drawn at sorting order 99.
            if (shieldFoundParticlePrefab != null)
            {
                var go = Instantiate(shieldFoundParticlePrefab) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(item.transform, false);
                    Destroy(go, 2.5f);
                }
            }

            if (trailPrefab != null)
            {
                var go = Instantiate(trailPrefab) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(item.transform, false);
                    var trailRenderer = go.GetComponent<TrailRenderer>();
                    trailRenderer.GetComponent<Renderer>().sortingOrder = 99;
                }
            }

            // The spline starts at the item and ends at the prefab's last control point scaled by
            // orthographicSize/8 and shifted by the camera position; at size 4 the factor is 0.5,
            // so an end point of (2, 6, 0) becomes (1, 3, 0) plus the camera position, and the
            // item keeps the spline.
            var goSpline = Instantiate(splineToShieldPrefab) as GameObject;
            if (goSpline != null)
            {
                var spline = goSpline.GetComponent<BezierSpline>();
                spline.SetControlPoint(0, item.transform.position);

                var orthographicSize = Camera.main.orthographicSize;
                var factor = orthographicSize/8;
                var v = spline.GetControlPoint(spline.ControlPointCount - 1);
                v *= factor;
                v += Camera.main.transform.position;
                spline.SetControlPoint(spline.ControlPointCount - 1, v);

                item.spline = spline;
            }

            item.SetIsEnabled(false);
        }

        private void OnItemClicked(Item item)
        {
            LogEx.Method(log, item);
            messageService.Send("PlaySfx", "itemFound");

            if (itemFoundParticlePrefab != null)
            {
                var go = ObjectPool.Spawn(itemFoundParticlePrefab);
                if (go != null)
                {
                    go.transform.SetParent(item.transform, false);
                    go.SetActive(true);
                }                
            }

            // The list effect starts where the item is shown in the list, which is its silhouette
            // in silhouette mode and otherwise its set's word item, so that reference must already
            // be set; parenting keeps that world position under CameraUI.
            if (SceneLevels.ItemMode == ItemMode.Silhouette)
            {
                if (itemListSilhouettePrefab != null)
                {
                    var go = ObjectPool.Spawn(itemListSilhouettePrefab, item.SilhouetteItem.transform.position, Quaternion.identity);
                    if (go != null)
                    {
                        go.transform.SetParent(cameraUI.transform, true);
                        go.SetActive(true);
                    }
                }
            }
            else
            {
                if (itemListParticlePrefab != null)
                {
                    var go = ObjectPool.Spawn(itemListParticlePrefab, item.Set.WordItem.transform.position, Quaternion.identity);
                    if (go != null)
                    {
                        go.transform.SetParent(cameraUI.transform, true);
                        go.SetActive(true);
                    }
                }
            }

            item.SetIsEnabled(false);
        }

        private void OnHiddenItemClicked(HiddenItem hiddenItem)
        {
            LogEx.Method(log, hiddenItem);
            // Uses its own sound and skips the list effect that found items get.
            messageService.Send("PlaySfx", "maxFound");

            if (itemFoundParticlePrefab != null)
            {
                var go = ObjectPool.Spawn(itemFoundParticlePrefab);
                if (go != null)
                {
                    go.transform.SetParent(hiddenItem.transform, false);
                    go.SetActive(true);
                }
            }

            hiddenItem.SetIsEnabled(false);
        }

        private void OnShowTip(Item item)
        {
            LogEx.Method(log, item);

            // IsTip is set only when a tip effect exists; the effect stays under the item.
            if (tipParticlePrefab != null)
            {
                item.IsTip = true;
                var particle = Instantiate(tipParticlePrefab) as GameObject;
                if (particle != null)
                {
                    particle.transform.SetParent(item.transform, false);
                }
            }
        }

        private void OnMissClick(object position)
        {
            LogEx.Method(log, position);
            
            // The payload must be a boxed Vector3 or the cast throws; the effect keeps its world
            // position under the scene and is destroyed after 2.5 seconds.
            if (missClickParticlePrefab != null)
            {
                var go = Instantiate(missClickParticlePrefab, (Vector3) position, Quaternion.identity) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(transform, true);                   
                    Destroy(go, 2.5f);
                }
            }
        }
    }
}
