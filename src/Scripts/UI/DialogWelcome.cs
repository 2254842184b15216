/*
 * Runs the paged welcome dialog: Init hands the scroller to the required DialogPages, each opening
 * scrolls back to the start and reinitializes any HorizontalScrollSnap, and exit closes before
 * sending BalloonHelpManager.Init.
 */
using UnityEngine.UI.Extensions;

namespace Scripts.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(DialogPages))]
	public class DialogWelcome : Dialog
	{
		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			var exitButton = GetButton("exit");
			if (exitButton != null)
			{
				exitButton.onClick.AddListener(OnExit);
			}

			var dialogPages = GetComponent<DialogPages>();
			if (dialogPages != null)
			{
				dialogPages.Setup(GetScrollRect("scroller"));
			}

			var scroll = GetScrollRect("scroller");
			OnOpening += (sender, args) =>
			{
				// A normalizedPosition of zero is the left and bottom edge, which is the first
				// page of a horizontal scroller.
				scroll.normalizedPosition = Vector2.zero;
				var horizontalScrollSnap = scroll.GetComponent<HorizontalScrollSnap>();
				if (horizontalScrollSnap != null)
				{
					horizontalScrollSnap.Init();
				}
			};

			messageService.Register("ShowWelcome", Open);
		}

		private void OnExit()
		{
			Close();
			messageService.Send("BalloonHelpManager.Init");
		}
	}
}
