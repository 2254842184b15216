using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameKit.Component;
using Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Scripts.Scene
{
    /// <summary>
    /// Word list of the HUD: deals sets from the mode's queue to its labels and gives a label the
    /// next set once its own is complete.
    /// </summary>
    public class ItemList : Layout
    {
        protected readonly List<WordItem> itemLabels = new List<WordItem>();
        protected Queue<Set> setQueue;
        private readonly Random random = new Random();

        public virtual void FillItemList(Queue<Set> sets)
        {
            setQueue = sets;
            foreach (var wordItem in itemLabels)
            {
                // Labels left over once the queue is empty show nothing.
                wordItem.Init(setQueue.Any() ? setQueue.Dequeue() : null, IsAltText());
            }
            messageService.Register<Item>("OnItemClicked", OnItemClicked);
            messageService.Register("ItemListComplete", OnItemListComplete);
            canvasGroup.alpha = 0f;
            StartCoroutine(FadeIn(1.0f));
        }

        public virtual void UpdateItemList(Item item)
        {
            var wordItem = item.Set.WordItem;
            if (item.Set.IsCompleted == false)
            {
                wordItem.UpdateText();
                return;
            }
            if (setQueue.Any())
            {
                wordItem.SwapSet(setQueue.Dequeue(), IsAltText());
            }
            else
            {
                wordItem.OnCompleted();
                // As in the silhouette list, completion is checked only once no sets are left.
                messageService.Send("OnSetCompleted");
            }
        }

        protected void OnItemClicked(Item item)
        {
            UpdateItemList(item);
        }

        protected void OnItemListComplete()
        {
            messageService.Unregister("ItemListComplete", OnItemListComplete);
            messageService.Unregister<Item>("OnItemClicked", OnItemClicked);
        }

        protected IEnumerator FadeIn(float duration)
        {
            return canvasGroup.FadeAlpha(0f, 1f, duration, false);
        }

        protected static WordItem CreateWordItem(Text text)
        {
            return text.gameObject.AddComponent<WordItem>();
        }

        private bool IsAltText()
        {
            return random.NextDouble() < SceneLevels.AltTextWeighting;
        }
    }
}
