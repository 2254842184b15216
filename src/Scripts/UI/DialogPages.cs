using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Scripts.UI
{
	/// <summary>
	/// Lays out page prefabs side by side inside a ScrollRect content.
	/// </summary>
	public class DialogPages : MonoBehaviour
	{
		public List<GameObject> pages;

		public void Setup(ScrollRect scrollRect)
		{
			if(scrollRect == null)
			{
				throw new ArgumentNullException("Missing ScrollRect");
			}

			RectTransform result = scrollRect.content;

			if(result == null)
			{
				throw new ArgumentNullException("Missing ScrollRect content");
			}

			float total = 0;

			foreach(GameObject target in pages)
			{
				GameObject resultObj = GameObject.Instantiate(target) as GameObject;

				if(resultObj != null)
				{
					resultObj.transform.SetParent(result);

					RectTransform rect = resultObj.GetComponent<RectTransform>();
					// Positions each page by its centre: widths 400 and 300 give x 200 and 550,
					// total 700.
					rect.anchoredPosition = new Vector2(total + rect.sizeDelta.x * 0.5f, 0);

					rect.localScale = new Vector3(1f, 1f, 1f);

					total += rect.sizeDelta.x;
				}
			}

			result.sizeDelta = new Vector2(total, result.sizeDelta.y);
			// Shifts the content by half its width so the first page starts at the view's left
			// edge.
			result.anchoredPosition = new Vector2(result.sizeDelta.x * 0.5f, result.anchoredPosition.y);
		}
	}
}
