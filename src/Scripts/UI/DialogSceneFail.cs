/*
 * Opens when OnSceneOutOfTime is sent; Return asks the ads handler for an interstitial and passes
 * a callback that returns to the map and closes the dialog.
 */
using UnityEngine.UI;

namespace Scripts.UI
{
	public class DialogSceneFail : Dialog
	{
		public override void Init(UnityEngine.CanvasGroup group)
		{
			base.Init(group);

			var returnButton = GetButton("return");
			if (returnButton != null)
			{
				returnButton.onClick.AddListener(OnReturnButtonClick);
			}

			messageService.Register("OnSceneOutOfTime", Open);
		}

		private void OnReturnButtonClick()
		{
			messageService.Send("Ads.ShowInterstitialAd", (System.Action) delegate
			{
				messageService.Send("ReturnToMap");
				Close();
			});
		}
	}
}
