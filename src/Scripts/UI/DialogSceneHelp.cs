/*
 * Opens on ShowSceneHelp after setting PlayerData.IsFirstTimeScene, and on each opening shows the
 * current scene's shield sprite, named shield- plus the scene name, at native size.
 */
using Scripts.Game;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class DialogSceneHelp : Dialog
	{
		public override void Init(UnityEngine.CanvasGroup group)
		{
			base.Init(group);

			openDuration = 0.25f;

			var okButton = GetButton("play");
			if (okButton != null)
			{
				okButton.onClick.AddListener(Close);
			}

			messageService.Register("ShowSceneHelp", delegate() { PlayerData.IsFirstTimeScene = true; Open(); });
			OnOpening += (sender, args) =>
			{
				var shield = GetImage("shield");
				if (shield != null)
				{
					shield.sprite = GameKit.Graphics.TextureManager.GetSprite(string.Format("shield-{0}", PlayerData.CurrentSceneName));
					shield.preserveAspect = true;
					shield.SetNativeSize();
				}
			};
		}
	}
}
