using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameKit.Component;
using GameKit.IO;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using GameKit.String;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Scripts.Game;
using Scripts.IO;
using Scripts.Scene;
using UnityEngine;
using UnityEngine.UI;
using Path = System.IO.Path;
using Random = UnityEngine.Random;

namespace Scripts.UI
{
	public class ScreenPreLoader : Screen
	{
		private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private readonly List<string> scenes = new List<string>();
		private Text countLabel;
		private int downloadedCount;
		private Text infoLabel;
		private Image logo;
		private Text noInternetLabel;
		private Text checkConnectionLabel;
		private CanvasGroup noInternet;
		private Image progress1;
		private Image progress2;
		private Text progressLabel;
		private float totalProgress;
		private List<string> updateScenes;
		private WWW www;

		public void Update()
		{
			if (www == null || www.isDone)
			{
				return;
			}

			if (progressLabel != null)
			{
				progressLabel.text = string.Format("{0:0%}", www.progress);
			}

			if (progress2 != null)
			{
				progress2.fillAmount = www.progress;
			}

			if (updateScenes != null)
			{
				totalProgress = Math.Min(downloadedCount + www.progress, downloadedCount + 1f);
				if (logo != null)
				{
					logo.fillAmount = totalProgress / updateScenes.Count;
				}

				if (progress1 != null)
				{
					progress1.fillAmount = totalProgress / updateScenes.Count;
				}
			}
		}

		public override IEnumerator Show(float duration)
		{
			yield return StartCoroutine(FadeIn(duration));
		}

		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			LoadSceneData("scenes.json");

			// Debug mode display disk info
			infoLabel = GetText("info");
			infoLabel.SetActive(Debug.isDebugBuild);
			UpdateDiskInfo();

			// Update copy

			var title = GetText("title");
			title.text = locale.GetText("@preloader");

			countLabel = GetText("count");
			countLabel.text = locale.GetText("@preloader2");

			progressLabel = GetText("progress");
			progressLabel.text = "0%";

			noInternetLabel = GetText("connection");
			noInternetLabel.text = locale.GetText("@preloader1");

			checkConnectionLabel = GetText("wait");
			checkConnectionLabel.text = locale.GetFormatText("@preloader3", 0);

			// Find progress bars

			noInternet = GetCanvasGroup("internet");
			noInternet.SetActive(false);

			progress1 = GetImage("progress1");
			progress1.fillAmount = 0f;
			progress2 = GetImage("progress2");
			progress2.fillAmount = 0f;
			logo = GetImage("title_logo_progress");
			logo.fillAmount = 0f;

			totalProgress = 0;
			downloadedCount = 0;

			StartCoroutine(CheckForUpdates());
		}

		private void UpdateDiskInfo()
		{
			if (Debug.isDebugBuild && infoLabel != null)
			{
#if UNITY_ANDROID || UNITY_IPHONE
				infoLabel.text = string.Format("Cache used {0} free {1}", Caching.spaceOccupied.BytesToString(), DiskInfo.GetTotalFreeSpace().BytesToString());
#endif
			}
		}

		private static string GetUrl(string url)
		{
			return url + "?z=" + (Random.Range(0, int.MaxValue) ^ 0x13377AA7);
		}

		private IEnumerator CheckForUpdates()
		{
			// Download the manifest
			var url = string.Format("{0}/{1}", MonoBehaviourSingleton<Scene.Scene>.Instance.GetUrl(), DownloadManifest.FileName);
			var www = new WWW(GetUrl(url));
			yield return www;

			// Without a manifest the stored versions and the cache are kept as they are.
			if (!string.IsNullOrEmpty(www.error))
			{
				log.Error(www.error);
				messageService.Send("OnPreLoaderComplete");
				yield break;
			}

			DownloadManifest.LoadFromText(www.text);
			foreach (var scene in scenes)
			{
				PlayerData.SetSceneDownloadVersion(scene, DownloadManifest.GetVersion(scene));
			}

			// Check if cached scenes are up to date, only clean if they are not
			log.DebugFormat("caching space used {0} expirationDelay {1} maximumAvailableDiskSpace {2}", Caching.spaceOccupied, Caching.expirationDelay, Caching.maximumAvailableDiskSpace);
			if (scenes.Any(s => !Caching.IsVersionCached(s + ".scene", DownloadManifest.GetVersion(s))))
			{
				Caching.CleanCache();
			}

			log.DebugFormat("caching space used {0} expirationDelay {1} maximumAvailableDiskSpace {2}", Caching.spaceOccupied, Caching.expirationDelay, Caching.maximumAvailableDiskSpace);

			updateScenes = scenes.Where(s => !Caching.IsVersionCached(s + ".scene", DownloadManifest.GetVersion(s))).ToList();
			if (ShouldUpdate())
			{
				if (canvasGroup.alpha < 1f)
				{
					yield return StartCoroutine(FadeIn(0.5f));
				}

				yield return StartCoroutine(DownloadScenes());
			}
			else
			{
				messageService.Send("OnPreLoaderComplete");
			}
		}

		private IEnumerator DownloadScenes()
		{
			foreach (var scene in updateScenes)
			{
				var url = DownloadManifest.GetUrl(scene);
				var version = DownloadManifest.GetVersion(scene);
				www = WWW.LoadFromCacheOrDownload(url, version);

				if (scenes.Contains(scene))
				{
					yield return this.WaitFor(www, 10);
				}
				else
				{
					yield return www;
				}

				if (string.IsNullOrEmpty(www.error))
				{
					downloadedCount++;
				}
			}

			InternetChecker.Instance.GetHasInternet(hasInternet =>
			{
				if (hasInternet)
				{
					PlayerData.SetDownloadDateTime(DateTime.UtcNow);
					PlayerData.IsFirstTimeDownload = true;
				}
				else
				{
					StartCoroutine(WaitForInternet());
				}
			});

			yield return FadeOutAndWait();
			messageService.Send("OnPreLoaderComplete");
		}

		private Coroutine FadeOutAndWait()
		{
			return StartCoroutine(FadeOut(0.5f));
		}

		private IEnumerator WaitForInternet()
		{
			noInternet.SetActive(true);
			yield return StartCoroutine(FadeIn(0.5f));

			float t = 0f;

			bool hasInternet = false;
			do
			{
				InternetChecker.Instance.GetHasInternet((isOnline) =>
				{
					hasInternet = isOnline;
				});

				checkConnectionLabel.text = locale.GetFormatText("@preloader3", (int)t);
				yield return new WaitForSeconds(1f);
				t++;
			} while (!hasInternet);

			noInternet.SetActive(false);
			yield return StartCoroutine(CheckForUpdates());
		}

		private bool ShouldUpdate()
		{
			if (updateScenes.Any())
			{
				// If first download update
				if (!PlayerData.IsFirstTimeDownload)
				{
					PlayerData.IsFirstTimeDownload = true;
					return true;
				}

				// Or if greater than 3 days update
				var downloadDate = PlayerData.GetDownloadDateTime();
				var sinceDownload = DateTime.UtcNow - downloadDate;
				if (sinceDownload.Days < 3)
				{
					// Otherwise update only if the files fit in the free space
					ulong totalSize = 0;
					foreach (var scene in updateScenes)
					{
						totalSize += (ulong)DownloadManifest.GetFileSize(scene);
					}

					return totalSize < DiskInfo.GetTotalFreeSpace();
				}

				return true;
			}

			return false;
		}

		private void LoadSceneData(string fileName)
		{
			log.Method(fileName);
			var text = ResourcesHelper.LoadText(Path.GetFileNameWithoutExtension(fileName));
			if (String.IsNullOrEmpty(text))
			{
				throw new IOException(String.Format("Unable to load {0}", fileName));
			}

			using (var stringReader = new StringReader(text))
			{
				using (var reader = new JsonTextReader(stringReader))
				{
					var root = JObject.Load(reader);
					if (root == null)
					{
						return;
					}

					foreach (var sceneData in root["scenes"].Children())
					{
						this.scenes.Add(sceneData["name"].Value<String>());
					}
				}
			}
		}
	}
}
