/*
 * Compact word-list variant: Init runs the base setup, adds three word labels built from the text
 * elements lbl_item1b to lbl_item3b, and hides the group by zeroing its alpha.
 */
using System.Reflection;
using GameKit.Component;
using GameKit.Logging;
using GameKit.Services;
using Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scene
{
    public class ItemListSmall : ItemList
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void Init(CanvasGroup group)
        {
            log.Method("ItemListSmall");
            base.Init(group);
            itemLabels.Add(CreateWordItem(GetText("lbl_item1b")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item2b")));
            itemLabels.Add(CreateWordItem(GetText("lbl_item3b")));
            canvasGroup.alpha = 0f;
        }
    }
}
