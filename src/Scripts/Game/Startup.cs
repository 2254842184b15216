/*
 * Builds the runtime objects in code. Awake registers the shared services with IoC first, loads
 * the data files, and then creates each game object through Create, so its fields are filled in
 * before its own Awake runs. Start links the states and hands the state manager the begin state.
 * Every created object is activated during this Awake, so their Awake methods run inside it and
 * their Start methods run afterwards, once the services exist.
 */
using System;
using System.Reflection;
using GameKit.DependencyInjection;
using GameKit.IO;
using GameKit.Logging;
using GameKit.Services;
using Scripts.Device;
using Scripts.IO;
using Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.Game
{
    /// <summary>
    /// Creates what the Unity scene held, loads the data and runs the states Begin, Load, Map and
    /// Scene, returning to Map when a scene ends.
    /// </summary>
    public class Startup : MonoBehaviour
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Awake()
        {
            // The server base comes from an environment variable with a local fallback; trimming
            // the trailing slash keeps the paths appended below from doubling it.
            var server = (Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8765").TrimEnd('/');

            // Registered before any Create call, because objects such as AdsManager and the audio
            // players resolve the message service in their Start.
            IoC.Register<IMessageService>(new MessageService());
            IoC.Register<ILayoutManager>(new LayoutManager());

            ConfigData.Load("config");
            BuildManifest.Load("buildmanifest");

            Create<Camera>("Main Camera", camera =>
            {
                camera.tag = "MainCamera";
                camera.orthographic = true;
                camera.orthographicSize = 8f;
                camera.transform.position = new Vector3(0f, 0f, -10f);
                camera.gameObject.AddComponent<Scene.PinchZoom>();
            });
            // The second camera carries the particle manager; a prefab field stays null when
            // nothing exists at its Resources path.
            var particles = Create<Camera>("CameraUI").gameObject.AddComponent<Misc.ParticleManager>();
            particles.shieldsPrefab = Resources.Load("Particles/shieldfound") as GameObject;
            particles.starsPrefab = Resources.Load("Particles/stars") as GameObject;
            particles.unlockPrefab = Resources.Load("Particles/unlock") as GameObject;
            Create<EventSystem>("EventSystem");
            Create<Canvas>("Canvas");
            Create<Canvas>("CanvasUI");

            // Both locales take the stored language, but only the UI locale loads its "layout"
            // data here.
            var uiLocale = Create<Locale.Locale>("UILocale");
            uiLocale.language = PlayerData.Language;
            uiLocale.Load("layout");
            Create<Locale.Locale>("SceneLocale").language = PlayerData.Language;

            Create<StateManager>("StateManager");
            Create<DownloadHelper>("DownloadHelper");
            Create<DeviceManager>("DeviceManager");
            Create<InternetChecker>("InternetChecker", checker =>
            {
                checker.url = server + "/online";
                checker.expectedResult = "online";
            });
            Create<SocialManager>("SocialManager");
            Create<BalloonHelpManager>("BalloonHelpManager");
            Create<Scene.Scene>("Scene", scene =>
            {
                scene.baseUrl = server + "/content";
                scene.hintParticlePrefab = Resources.Load("Particles/hint") as GameObject;
                scene.itemFoundParticlePrefab = Resources.Load("Particles/itemfound") as GameObject;
                scene.itemListParticlePrefab = Resources.Load("Particles/itemlist") as GameObject;
                scene.itemListSilhouettePrefab = Resources.Load("Particles/itemlistsilhouette") as GameObject;
                scene.missClickParticlePrefab = Resources.Load("Particles/missclick") as GameObject;
                scene.shieldFoundParticlePrefab = Resources.Load("Particles/shieldfound") as GameObject;
                scene.splineToShieldPrefab = Resources.Load("splinetoshield") as GameObject;
                scene.tipParticlePrefab = Resources.Load("Particles/tip") as GameObject;
                scene.trailPrefab = Resources.Load("Particles/trail") as GameObject;
                // Create nests here: SceneInfo is built and activated while the Scene object is
                // still inactive.
                scene.info = Create<UnityEngine.UI.Text>("SceneInfo");
            });
            Create<FloatingText>("FloatingText", floatingText =>
            {
                floatingText.textPrefab = Resources.Load("floatingtext") as GameObject;
                floatingText.splineToShieldPrefab = Resources.Load("splinetoshield") as GameObject;
            });
            Create<Audio.MusicPlayer>("MusicPlayer");
            Create<Audio.SfxPlayer>("SfxPlayer");
            Create<Ads.AdsManager>("AdsManager");
            Create<StartAppBackPlugin>("StartAppBackPlugin");
            // The support settings come from environment variables with local fallbacks, and both
            // URLs sit under the same server base.
            Create<Zendesk>("Zendesk", zendesk =>
            {
                zendesk.userName = Environment.GetEnvironmentVariable("GAME_ZENDESK_USER") ?? "player@example.com";
                zendesk.apiToken = Environment.GetEnvironmentVariable("GAME_ZENDESK_TOKEN") ?? "local";
                zendesk.ticketUrl = server + "/api/v2/tickets.json";
                zendesk.uploadUrl = server + "/api/v2/uploads.json";
                zendesk.appName = "Hidden Objects";
            });
        }

        public void Start()
        {
            log.Method();

            var manager = StateManager.Instance;
            var messageService = IoC.Resolve<IMessageService>();
            // The scene state's lambda captures the variable rather than its value, so it sees the
            // map state assigned on the next line.
            StateBase map = null;
            var scene = new SceneState(manager, () => manager.SetState(map));
            map = new MapState(manager, () => manager.SetState(scene));
            // "ReturnToMapEnd" ends the scene state, whose callback switches the manager back to
            // the map.
            messageService.Register("ReturnToMapEnd", scene.StateEnd);

            // LoadState ends inside its constructor, so it hands over to the map before it returns.
            manager.SetState(new BeginState(manager, () => new LoadState(manager, () => manager.SetState(map))));
        }

        /// <summary>
        /// The object stays inactive while setup runs, so fields are set before Awake as when the
        /// scene is deserialized.
        /// </summary>
        private static T Create<T>(string name, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            // While the object is inactive, AddComponent does not yet run the component's Awake or
            // OnEnable, so setup runs before them.
            go.SetActive(false);
            var component = go.AddComponent<T>();
            if (setup != null)
            {
                setup(component);
            }

            // Activation runs the component's Awake now, inside this call.
            go.SetActive(true);
            return component;
        }
    }
}
