/*
 * Announces a found shield: on opening it lights the found and check images up to one more than
 * the stored special item count, picks a message and plays the shield sound.
 */
using Scripts.Game;
using GameKit.Component;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class DialogShieldFound : Dialog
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

			OnOpening += (sender, args) =>
			{
				// Example: a stored count of 2 lights checks 1 to 3 with @shieldfound2, while a
				// stored 4 with a maximum of 5 gives 5 and @shieldfound3.
				var specialItemCount = PlayerData.GetSpecialItemCount(PlayerData.CurrentSceneName) + 1;
				// Set custom gameobjects active.
				for (var i = 1; i <= specialItemCount; i++)
				{
					var found = GetImage(string.Format("check{0}_found", i));
					if (found != null)
					{
						found.SetActive(true);
					}
					var checkMark = GetImage(string.Format("check{0}", i));
					if (checkMark != null)
					{
						checkMark.SetActive(true);
					}
				}

				var label = GetText("lbl_data");
				if (label != null)
				{
					label.text = locale.GetText(specialItemCount < PlayerData.MaxSpecialItemCount ? "@shieldfound2" : "@shieldfound3");
				}

				messageService.Send("PlaySfx", "shieldFound");
			};
			messageService.Register("ShowShieldFound", Open);
		}
	}
}
