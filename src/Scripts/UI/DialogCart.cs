namespace Scripts.UI
{
	using UnityEngine;

	/// <summary>
	/// The cart, opened from the map; it offers nothing to buy.
	/// </summary>
	public class DialogCart : Dialog
	{
		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			var exitButton = GetButton("exit");
			if (exitButton != null)
			{
				exitButton.onClick.AddListener(Close);
			}

			messageService.Register("ShowCart", Open);
		}
	}
}
