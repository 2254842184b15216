/*
 * Announces a newly unlocked scene: on each opening it asks MapSceneInfo for the next unlocked
 * scene, fills the title and body with its localized name, shows its preview and plays the shield
 * sound.
 */
using Scripts.Game;
using Scripts.Scene;
using System;
using Scripts.Locale;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class DialogSceneUnlocked : Dialog
	{
		public override void Init(UnityEngine.CanvasGroup group)
		{
			base.Init(group);

			openDuration = 0.25f;

			var okButton = GetButton("ok");
			if (okButton != null)
			{
				okButton.onClick.AddListener(Close);
			}

			var title = GetText("lbl_title");
			if (title != null)
			{
				// Both labels lose their LocaleHelper before any text is set, so their text comes
				// only from the strings formatted on opening.
				UnityEngine.Object.Destroy(title.GetComponent<LocaleHelper>());
			}

			var label = GetText("lbl_data");
			if (label != null)
			{
				UnityEngine.Object.Destroy(label.GetComponent<LocaleHelper>());
			}

			OnOpening += (sender, args) =>
			{
				var sceneUnlocked = MapSceneInfo.GetNextSceneUnlocked();
				// When no unlocked scene is returned, the labels and preview keep their previous
				// contents, but the sound still plays.
				if (sceneUnlocked != null)
				{
					var sceneName = locale.GetText(string.Format("@{0}", sceneUnlocked.Name));
					if (title != null)
					{
						title.text = locale.GetFormatText("@sceneunlock", sceneName);
					}
					if (label != null)
					{
						label.text = locale.GetFormatText("@sceneunlock1", sceneName);
					}
					var scenePreview = GetImage("map_scene");
					if (scenePreview != null)
					{
						scenePreview.sprite = GameKit.Graphics.TextureManager.GetSprite(sceneUnlocked.Texture);
						scenePreview.preserveAspect = true;
						scenePreview.SetNativeSize();
					}
				}

				messageService.Send("PlaySfx", "shieldFound");
			};
			messageService.Register("ShowSceneUnlocked", Open);
		}
	}
}
