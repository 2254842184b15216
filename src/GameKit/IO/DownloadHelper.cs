/*
 * Downloads scene asset bundles through Unity's cache, drives loader events around the download,
 * and maps runtime platforms to folder names. LoadFromCacheOrDownload shows the loader and starts
 * the DownloadAndCache coroutine on the shared instance. That coroutine waits for the loader and
 * cache, downloads with a version and CRC from DownloadManifest, and passes the bundle to a caller
 * coroutine. While a request runs, Update reports its progress on every frame. After the callback
 * the coroutine unloads the bundle and hides the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using GameKit.Logging;
using Scripts.Game;
using Scripts.IO;
using UnityEngine;

namespace GameKit.IO
{
    public class DownloadHelper : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the first DownloadHelper the scene search finds, which need not be the
        /// object running Awake.
        /// </summary>
        public static DownloadHelper Instance;

        private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One shared argument object is reused for every progress event, so handlers see its
        /// Progress overwritten on the next frame.
        /// </summary>
        private static readonly UpdateProgressEventArgs eventArgs = new UpdateProgressEventArgs();

        public EventHandler OnHideLoader;
        public EventHandler OnShowLoader;
        public EventHandler OnShowProgress;
        public EventHandler<UpdateProgressEventArgs> OnUpdateLoaderProgress;
        /// <summary>
        /// The current request, shared between the DownloadAndCache coroutine and Update; it stays
        /// set after a download finishes.
        /// </summary>
        private WWW www;

        public GetIsLoaderFadedIn GetIsLoaderFadedInEvent;

        public void Awake()
        {
            Instance = FindObjectOfType<DownloadHelper>();
        }

        public void Update()
        {
            // No request, or a finished one, means nothing to report.
            if (www == null || www.isDone)
            {
                return;
            }

            if (OnUpdateLoaderProgress != null)
            {
                eventArgs.Progress = www.progress;
                OnUpdateLoaderProgress(this, eventArgs);
            }
        }

        public static string GetURL(string path)
        {
            if (!Regex.IsMatch(path, "^(http|file|jar)", RegexOptions.IgnoreCase))
            {
                return "jar:file://" + path;
            }
            return path;
        }

        public static void LoadFromCacheOrDownload(string baseUrl, string sceneName, Func<AssetBundle, IEnumerator> onDownloadedAction)
        {
            // With no instance the call does nothing: no loader is shown and no download starts.
            if (Instance != null)
            {
                Instance.ShowLoadingScreen();
                Instance.StartCoroutine(Instance.DownloadAndCache(baseUrl, sceneName, onDownloadedAction));
            }
        }

        public IEnumerator DownloadAndCache(string baseUrl, string sceneName, Func<AssetBundle, IEnumerator> onDownloadedAction)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.InversedSmall);
            Handheld.StartActivityIndicator();
            // With no fade handler IsLoaderFadedIn returns true at once, so this wait is skipped.
            while (!IsLoaderFadedIn())
                yield return null;

            while (!Caching.ready)
                yield return null;

            // A stored version below 1 is raised to 1; for example 0 gives version 1 and a URL
            // segment of "v1".
            var version        = System.Math.Max(1, PlayerData.GetSceneDownloadVersion(sceneName));
            // Scenes missing from the manifest get CRC 0.
            var crc            = DownloadManifest.GetCRC(sceneName);
            var url            = GetURL(string.Format("{0}/v{1}/{2}.scene", baseUrl, version, sceneName));
            // Checked before the download so the progress display and the timing label show
            // whether the bundle came from the cache.
            var isVersionCached = Caching.IsVersionCached(url, version);

            log.DebugFormat("crc {0} version {1} isVersionCached {2}", crc, version, isVersionCached);

            if (!isVersionCached)
            {
                ShowProgress();
            }


            // A CRC mismatch retries at once, up to three downloads in all; any other error, or a
            // third mismatch, stops the activity indicator and throws, which ends the coroutine
            // before the loader is hidden.
            var ok = false;
            var attempts = 0;
            do
            {
                Analytics.TrackEvent("Loading", new Dictionary<string, object>(){{"scene", sceneName},{"url", url},{"isversioncached", isVersionCached}});
                log.InfoFormat("downloading... {0}", url);
                www = WWW.LoadFromCacheOrDownload(url, version, crc);
                www.threadPriority = ThreadPriority.Low;

                yield return www;

                if (!string.IsNullOrEmpty(www.error)) {
                    if (www.error.Contains("CRC Mismatch") && ++attempts < 3){
                        continue;
                    }
                    Handheld.StopActivityIndicator();
                    throw new IOException(string.Format("{0}, attempting to download {1}", www.error, url));
                }
                ok = true;
            } while (!ok);


            var bundle = www.assetBundle;

            // Stop and Start resume rather than reset the stopwatch, so the second timing covers
            // download plus callback; for example 400 ms then 250 ms logs 400 and then 650.
            stopwatch.Stop();
            Analytics.LogTiming("Downloading", stopwatch.ElapsedMilliseconds, sceneName, isVersionCached ? "Cached" : "Downloaded");
            stopwatch.Start();

            if (onDownloadedAction != null)
            {
                // The bundle stays loaded until the caller's coroutine has fully finished.
                yield return StartCoroutine(onDownloadedAction(bundle));
            }
            // Passing false frees the bundle's data but keeps objects already loaded from it.
            bundle.Unload(false);
            Caching.MarkAsUsed(url, version);

            stopwatch.Stop();
            Analytics.LogTiming("Downloading", stopwatch.ElapsedMilliseconds, sceneName, "Download Complete");
            Handheld.StopActivityIndicator();
            HideLoadingScreen();
        }

        /// <summary>
        /// The handler may be polled on every frame while DownloadAndCache waits.
        /// </summary>
        private bool IsLoaderFadedIn()
        {
            if (GetIsLoaderFadedInEvent != null)
                return GetIsLoaderFadedInEvent();

            return true;
        }


        public delegate bool GetIsLoaderFadedIn();

        private void ShowProgress()
        {
            if (OnShowProgress != null)
            {
                OnShowProgress(this, EventArgs.Empty);
            }
        }

        public void ShowLoadingScreen()
        {
            if (OnShowLoader != null)
            {
                OnShowLoader(this, EventArgs.Empty);
            }
        }

        public void HideLoadingScreen()
        {
            if (OnHideLoader != null)
            {
                OnHideLoader(this, EventArgs.Empty);
            }
        }


        public static string GetRuntimeFolder()
        {
            // Both macOS player and editor share the "mac" folder.
            switch (Application.platform) {
                case RuntimePlatform.Android:
                   return "android";
                case RuntimePlatform.IPhonePlayer:
                   return "ios";
                case RuntimePlatform.OSXPlayer:
                   return "mac";
                case RuntimePlatform.OSXEditor:
                    return "mac";
            }

            // Every platform not listed, including Windows and Linux, falls back to the Android
            // folder.
            return "android";
        }
    }
}
