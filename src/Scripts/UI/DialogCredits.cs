/*
 * Builds the credits dialog. It hides the lbl_data label and wires the exit button to Close. It
 * then instantiates the credits prefab from Resources under this dialog and fills that instance's
 * data label with the credits text asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using GameKit.Component;
using GameKit.IO;
using GameKit.Logging;

namespace Scripts.UI
{
	public class DialogCredits : Dialog
	{
		static readonly ILog log = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public override void Init(CanvasGroup group)
		{
			LogEx.Method(log);

			base.Init(group);

			Text label = GetText("lbl_data");

			if(label != null)
			{
				label.SetActive(false);
			}

			Button exitButton = GetButton("exit");

			if(exitButton != null)
			{
				exitButton.onClick.AddListener(Close);
			}

			UnityEngine.Object creditsPrefab = Resources.Load("credits", typeof( GameObject ));
			GameObject credits = GameObject.Instantiate( creditsPrefab ) as GameObject;

			if(credits != null)
			{
				// Passing false for worldPositionStays keeps the prefab's local layout relative to
				// this dialog.
				credits.transform.SetParent (transform, false);

				label = GetText("data");

				if(label != null)
				{
					label.text = ResourcesHelper.LoadText("credits");
				}
			}
		}

	}
}
