/*
 * Shows up to five silhouette slots, each seeded with the first item of a set taken from a queue
 * that the caller also holds. Init builds the slots from five named images and hides the group.
 * FillItemList then gives one queued set to each slot in order, registers the click and
 * list-complete handlers, and fades the list in. UpdateItemList acts only on items whose set is
 * complete: while sets remain queued, the matching slot swaps to the next set's first item. Once
 * the queue is empty, the slot is marked complete and "OnSetCompleted" is sent. Init must run
 * before FillItemList, because the slots are created only there.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameKit.Logging;
using GameKit.Services;
using Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scene
{
    public class ItemListSilhouette : ItemList
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Slots are kept in image order 1 to 5, and FillItemList fills them in that order; with
        /// three sets, slots 4 and 5 get no item.
        /// </summary>
        private readonly List<SilhouetteItem> slots = new List<SilhouetteItem>();

        public override void Init(CanvasGroup group)
        {
            log.Method("ItemListSilhouette");
            base.Init(group);
            slots.Add(CreateSilhouetteItem(GetImage("silhouette_item1")));
            slots.Add(CreateSilhouetteItem(GetImage("silhouette_item2")));
            slots.Add(CreateSilhouetteItem(GetImage("silhouette_item3")));
            slots.Add(CreateSilhouetteItem(GetImage("silhouette_item4")));
            slots.Add(CreateSilhouetteItem(GetImage("silhouette_item5")));
            // The list stays invisible until FillItemList fades it in.
            canvasGroup.alpha = 0f;
        }

        public override void FillItemList(Queue<Set> sets)
        {
            log.Method();
            // This is the caller's queue object, not a copy, so every Dequeue here also removes
            // the set from the game mode's queue.
            setQueue = sets;
            foreach (var silhouetteItem in slots)
            {
                // The loop stops as soon as the queue runs dry, leaving the remaining slots
                // uninitialised.
                if (setQueue.Any() == false)
                {
                    break;
                }
                var set = sets.Dequeue();
                // Only the set's first item is shown, so each set needs at least one item.
                silhouetteItem.Init(set.Items[0], true);
            }
            messageService.Register<Item>("OnItemClicked", OnItemClicked);
            messageService.Register("ItemListComplete", OnItemListComplete);
            canvasGroup.alpha = 0f;
            StartCoroutine(FadeIn(1.0f));
        }

        public override void UpdateItemList(Item item)
        {
            log.DebugFormat("setQueue {0}", setQueue.Count);
            var set = item.Set;
            // Finding an item whose set still has items left changes nothing.
            if (set.IsCompleted == false)
            {
                return;
            }
            if (setQueue.Any())
            {
                set = setQueue.Dequeue();
                // If sets are still queued, FillItemList ended because it ran out of slots, so all
                // five slots hold an item. SingleOrDefault throws if two slots match the same
                // item.
                var silhouetteItem = slots.SingleOrDefault(slot => slot.Item.Equals(item));
                if (silhouetteItem != null)
                {
                    silhouetteItem.SwapItem(set.Items[0]);
                }
            }
            else
            {
                // Slots left empty by a short queue hold no item.
                var silhouetteItem = slots.SingleOrDefault(slot => slot.Item != null && slot.Item.Equals(item));
                if (silhouetteItem != null)
                {
                    silhouetteItem.OnCompleted();
                }
                // This is sent for each set completed after the queue is empty; the game mode
                // counts completed sets to decide the scene is over.
                messageService.Send("OnSetCompleted");
            }
        }

        /// <summary>
        /// The component is added to the image's own object and read back from it, with aspect
        /// ratio preserved for the silhouette.
        /// </summary>
        private static SilhouetteItem CreateSilhouetteItem(Image image)
        {
            image.preserveAspect = true;
            image.gameObject.AddComponent<SilhouetteItem>();
            return image.GetComponent<SilhouetteItem>();
        }
    }
}
