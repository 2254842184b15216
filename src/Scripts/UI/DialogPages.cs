/*
 * Instantiates each page prefab into a ScrollRect's content and places the pages side by side from
 * left to right. It then widens the content to their total width. It throws when the ScrollRect or
 * its content is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Scripts.UI
{
	public class DialogPages : MonoBehaviour
	{
		public List<GameObject> pages;

		public void Setup(ScrollRect scrollRect)
		{
			if(scrollRect == null)
			{
				throw new ArgumentNullException("Missing ScrollRect");
			}

			RectTransform content = scrollRect.content;

			if(content == null)
			{
				throw new ArgumentNullException("Missing ScrollRect content");
			}

			float totalWidth = 0;

			foreach(GameObject pagePrefab in pages)
			{
				GameObject page = GameObject.Instantiate(pagePrefab) as GameObject;

				if(page != null)
				{
					page.transform.SetParent(content);

					RectTransform rect = page.GetComponent<RectTransform>();
					// Each page is centred half its width past the running total. With two pages
					// 400 wide, the centres fall at 200 and 600 and the content width becomes 800.
					rect.anchoredPosition = new Vector2(totalWidth + rect.sizeDelta.x * 0.5f, 0);

					rect.localScale = Vector3.one;

					totalWidth += rect.sizeDelta.x;
				}
			}

			content.sizeDelta = new Vector2(totalWidth, content.sizeDelta.y);
			content.anchoredPosition = new Vector2(content.sizeDelta.x * 0.5f, content.anchoredPosition.y);
		}
	}
}
