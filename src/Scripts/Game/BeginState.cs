/*
 * Runs the opening sequence as a state. The constructor loads the splash, title, loader and
 * preloader prefabs from Resources, wires three messages, and starts the StartState coroutine.
 * StartState fades the splash in, replaces it with the title, then adds the loader and preloader
 * screens under the "Canvas" object. Later messages finish the sequence: OnShowMap fades out and
 * removes the title and preloader, OnPreLoaderComplete waits for input on the title before ending
 * the state, and OnPreLoaderUpdated ends it at once. Both coroutine handlers use the title field,
 * so they rely on StartState having assigned it.
 */
using GameKit.Graphics;
using GameKit.Logging;
using Scripts.UI;
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Scripts.Game
{
    public class BeginState : StateBase
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private readonly GameObject loaderPrefab;
        private readonly GameObject parent;
        private readonly GameObject preLoaderPrefab;
        private readonly GameObject splashPrefab;
        private readonly GameObject titlePrefab;
        /// <summary>
        /// Set by StartState; ShowMap later destroys the objects these two fields point to.
        /// </summary>
        private ScreenPreLoader preLoader;
        private ScreenTitle title;

        public BeginState(StateManager manager, Action onEndAction)
            : base(manager, onEndAction)
        {
            log.Method();

            parent = GameObject.Find("Canvas");
            splashPrefab = Resources.Load("splash") as GameObject;
            titlePrefab = Resources.Load("title") as GameObject;
            loaderPrefab = Resources.Load("loader") as GameObject;
            preLoaderPrefab = Resources.Load("preloader") as GameObject;

            messageService.Register("OnShowMap", () => manager.Run(ShowMap()));
            messageService.Register("OnPreLoaderComplete", () => manager.Run(OnPreLoaderComplete()));
            messageService.Register("OnPreLoaderUpdated", StateEnd);

            manager.Run(StartState());
        }

        /// <summary>
        /// Instantiates a prefab under the Canvas at the given sibling index and returns its T
        /// component. Returns null when the instantiated object is not a GameObject. The sibling
        /// index sets draw order: a higher index is drawn over a lower one.
        /// </summary>
        public T InstanceScreen<T>(GameObject prefab, int siblingIndex) where T : Component
        {
            var screen = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (screen == null)
            {
                return null;
            }

            screen.transform.SetParent(parent.transform);
            screen.transform.SetSiblingIndex(siblingIndex);
            screen.GetComponent<RectTransform>().SetEmpty();
            
            return screen.GetComponent<T>();
        }

        private IEnumerator OnPreLoaderComplete()
        {
            yield return manager.Run(title.WaitForInput(1.2f));
            StateEnd();
        }
        
        private IEnumerator ShowMap()
        {
            Handheld.StopActivityIndicator();

            yield return manager.Run(title.FadeOut(1f));

            // The welcome message goes out only once per player, because the flag is set before it
            // is sent.
            if (!PlayerData.IsFirstTimeWelcome)
            {
                PlayerData.IsFirstTimeWelcome = true;
                messageService.Send("ShowWelcome");
            }
            
            messageService.Send("Ads.ShowBanner");

            // Only the title and preloader are removed here; the loader screen created in
            // StartState stays in place.
            UnityEngine.Object.Destroy(title.gameObject);
            UnityEngine.Object.Destroy(preLoader.gameObject);
        }

        private IEnumerator StartState()
        {
            log.Method();

            var splash = InstanceScreen<ScreenSplash>(splashPrefab, 0);

            yield return new WaitForFixedUpdate();
            yield return manager.Run(splash.FadeIn(1f));
            yield return manager.Run(splash.Show(1f));

            // Authentication is requested while the splash is still showing, before the title
            // appears; SocialManager handles this message outside the editor.
            messageService.Send("Social.Authenticate");

            title = InstanceScreen<ScreenTitle>(titlePrefab, 1);
            yield return new WaitForFixedUpdate();

            messageService.Send("PlayMusic");

            yield return manager.Run(title.FadeIn(1f));
            // The splash is destroyed only after the title, at a higher sibling index, has faded
            // in over it.
            UnityEngine.Object.Destroy(splash.gameObject);
            yield return manager.Run(title.Show(1f));

            // loader and preloader
            InstanceScreen<ScreenLoader>(loaderPrefab, 3);
            yield return new WaitForFixedUpdate();

            // The preloader is assigned last, so ShowMap and the OnPreLoaderComplete handler
            // expect StartState to have run this far.
            preLoader = InstanceScreen<ScreenPreLoader>(preLoaderPrefab, 2);
        }
    }
}
