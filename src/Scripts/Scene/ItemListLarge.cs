/*
 * Gives the word list six labels, taken from the texts lbl_item1a to lbl_item6a after the base
 * setup. FillItemList deals sets to the labels in this order, so the first set in the queue goes
 * to lbl_item1a and any labels beyond the queue's length show nothing.
 */
using System.Reflection;
using GameKit.Logging;
using UnityEngine;

namespace Scripts.Scene
{
    /// <summary>
    /// Word list with six labels, used when the screen is at least 768 pixels tall.
    /// </summary>
    public class ItemListLarge : ItemList
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void Init(CanvasGroup group)
        {
            log.Method("ItemListLarge");
            base.Init(group);
            itemLabels.Add(CreateWordItem(GetText("lbl_item1a")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item2a")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item3a")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item4a")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item5a")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item6a")));
            // The list starts invisible; FillItemList fades it in from zero over a second.
            canvasGroup.alpha = 0f;
        }
    }
}
