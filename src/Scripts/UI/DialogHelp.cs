/*
 * Sets up the help dialog. It lays its pages into the scroller through DialogPages, shows a
 * version and build-time line, and wires the contact and knowledge-base buttons to play a click
 * sound and send messages. A notification label follows the SetNotificationCount message and is
 * reset when contact is requested. Each opening scrolls back to the start and reinitialises the
 * snap control.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using System;
using GameKit.Component;
using Scripts.Game;

namespace Scripts.UI
{
	[RequireComponent(typeof(DialogPages))]
	public class DialogHelp : Dialog
	{
		public override void Init(CanvasGroup group)
		{
			base.Init(group);

			Button exitButton = GetButton("exit");

			if(exitButton != null)
			{
				exitButton.onClick.AddListener(Close);
			}

			ScrollRect scroller = GetScrollRect("scroller");
			HorizontalScrollSnap snap = scroller.GetComponent<HorizontalScrollSnap>();

			DialogPages pages = GetComponent<DialogPages>();

			if(pages != null)
			{
				pages.Setup(scroller);
			}

			Text label = GetText("lbl_info");

			if(label != null)
			{
				DateTime startTime;

				// A parsable build time is shown in the full date-time format "f"; otherwise the
				// raw string is shown lowercased.
				if(DateTime.TryParse(BuildManifest.BuildStartTime, out startTime))
				{
					label.text = String.Format("V{0} built {1:f}", BuildManifest.Version, startTime);
				}
				else
				{
					label.text = String.Format("V{0} built {1}", BuildManifest.Version, BuildManifest.BuildStartTime.ToLower());
				}

			}

			Button contact = GetButton("contact");

			if(contact != null)
			{
				contact.onClick.AddListener(ShowContactUs);
			}

			Button knowledgebase = GetButton("knowledgebase");

			if(knowledgebase != null)
			{
				knowledgebase.onClick.AddListener(ShowKnowledgeBase);
			}

			SetNotificationCount(0);
			messageService.Register<string>("SetNotificationCount", SetNotificationCount);
			messageService.Register("OnSupportDone", delegate { SetInteractable(true); });

			OnOpening += delegate {

				scroller.normalizedPosition = Vector2.zero;

				if(snap != null)
				{
					snap.Init();
				}
			};
		}


		public void OpenLink(string url)
		{
			if(!string.IsNullOrEmpty(url))
			{
				Application.OpenURL(url);
			}
		}

		public void ShowKnowledgeBase()
		{
			messageService.Send<string>("PlaySfx", "buttonClick");
			messageService.Send("ShowKnowledgeBase");
		}

		void ShowContactUs()
		{
			messageService.Send<string>("PlaySfx", "buttonClick");
			messageService.Send("ShowContactUs");

			SetNotificationCount(0);
		}

		/// <summary>
		/// Counts arrive as message text; a value that does not parse as an integer leaves the
		/// label unchanged.
		/// </summary>
		void SetNotificationCount(string count)
		{
			int result = 0;

			if(Int32.TryParse(count, out result))
			{
				SetNotificationCount(result);
			}
		}

		void SetNotificationCount(int count = 0)
		{
			Text label = GetText("lbl_message");

			if(label != null)
			{
				label.SetActive(count > 0);
				// A count of 0 hides the label, a count of 1 uses @page.support5, and counts above
				// 1 use @page.support6, with the count passed as the format argument.
				label.text = locale.GetFormatText(count > 1 ? "@page.support6" : "@page.support5", count);
			}
		}
	}
}
