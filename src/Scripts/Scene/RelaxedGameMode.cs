/*
 * Runs a relaxed round over sets of hidden items, partly driven by message-service events. Callers
 * chain Filter, Select and Setup in that order, since each reads the field the previous one fills.
 * Filter resets and splits the sets, drops small ones on mobile and keeps those inside the clip
 * bounds. Select shuffles and takes up to the configured count, and Setup queues them.
 * ShowItemList hands the queue to a word or silhouette list, and OnSetCompleted sends
 * "OnSceneComplete" once every selected set is done. Other methods activate special and hidden
 * items according to player data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameKit.Collections;
using GameKit.Component;
using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using GameKit.Services;
using Scripts.Game;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Scripts.Scene
{
    public partial class RelaxedGameMode : IGameMode
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One generator serves the shuffle, the special-item pick and the hint pick.
        /// </summary>
        protected readonly Random random = new Random();
        protected List<Set> filteredSets;
        protected IMessageService messageService;
        protected List<Set> selectedSets;
        /// <summary>
        /// This same Queue object is passed to the item lists, which dequeue from it as sets
        /// finish.
        /// </summary>
        private Queue<Set> setQueue;

        public RelaxedGameMode()
        {
            // IMessageService must already be registered with IoC when a game mode is constructed.
            Init();
        }

        public int ItemCount { get; protected set; }

        public void Init()
        {
            messageService = IoC.Resolve<IMessageService>();
        }

        public IGameMode RegisterMessageEvents()
        {
            messageService.Register("ShowHint", OnShowHint);
            messageService.Register("OnSetCompleted", OnSetCompleted);
            messageService.Register("ShowItemList", ShowItemList);
            return this;
        }

        public void UnregisterMessageEvents()
        {
            messageService.Unregister("ShowHint", OnShowHint);
            messageService.Unregister("OnSetCompleted", OnSetCompleted);
            messageService.Unregister("ShowItemList", ShowItemList);
        }

        public IGameMode Filter(List<Set> sets)
        {
            foreach (var set in sets)
            {
                // Every incoming set is reset before splitting and filtering.
                set.Reset();
            }
            var splitSets = ApplySplitSets(sets).ToList();
            log.DebugFormat("splitSets {0}", splitSets.Count());
            // A set is dropped whole if any one of its items is small or lies outside the bounds.
            filteredSets = FilterOutSmallItems(splitSets);
            log.DebugFormat("filteredSets {0}", filteredSets.Count());
            filteredSets = FilterInBounds(filteredSets);
            return this;
        }

        public virtual IGameMode Select()
        {
            // Capped at the sets that survived filtering, so OnSetCompleted can always reach it.
            ItemCount = Math.Min(SceneLevels.ItemCount, filteredSets.Count);
            // Example: SceneLevels.ItemCount 10 with 7 filtered sets gives ItemCount 7, so all
            // seven are taken in shuffled order.
            selectedSets = filteredSets.Shuffle(random).Take(ItemCount).ToList();
            return this;
        }

        public virtual void Setup()
        {
            // The queue is a separate collection, so the lists dequeuing from it leave
            // selectedSets intact for OnSetCompleted and OnShowHint.
            setQueue = new Queue<Set>(selectedSets);
            // Reports the queued count.
            messageService.Send<object>("SetItemCount", setQueue.Count);
        }

        public virtual void SetupSpecialItems(List<SpecialItem1> specialItems)
        {
            // Found ids are stored comma-separated; empty entries, such as one from a trailing
            // comma, are dropped.
            var foundIds = PlayerData.GetSpecialItems(Scene.Instance.SceneName).Split(new[] {','},
                StringSplitOptions.RemoveEmptyEntries);
            var availableSpecialItems =
                specialItems.Where(item => foundIds.Contains(item.Id) == false)
                    .ToList();
            // If every special item in the scene has been found, none is activated.
            if (availableSpecialItems.Any())
            {
                var specialItem = SelectAvailableSpecialItem(availableSpecialItems);
                specialItem.SetSelectable();
                specialItem.SetActive(true);
            }
        }

        public virtual void SetupHiddenItems(List<HiddenItem> hiddenItems)
        {
            if (PlayerData.GetIsMaxFound(Scene.Instance.SceneName))
            {
                // do not show hidden items
                return;
            }

            foreach (var hiddenItem in hiddenItems)
            {
                hiddenItem.SetSelectable();
                hiddenItem.SetActive(true);
            }
        }

        /// <summary>
        /// FindObjectOfType returns null when no such list is in the scene, so callers check for
        /// null.
        /// </summary>
        public ItemList GetItemList(bool isSmallRequested)
        {
            ItemList itemList;
            if (isSmallRequested)
            {
                itemList = Object.FindObjectOfType<ItemListSmall>();
            }
            else
            {
                itemList = Object.FindObjectOfType<ItemListLarge>();
            }
            return itemList;
        }

        private SpecialItem1 SelectAvailableSpecialItem(List<SpecialItem1> availableSpecialItems)
        {
            // On repeat visits, beach and grandcanyon prefer one fixed special item if it is still
            // available; otherwise a random item is chosen.
            if (PlayerData.IsFirstTimeScene == false)
            {
                if (Scene.Instance.SceneName.Equals("beach"))
                {
                    var specialItem =
                        availableSpecialItems.SingleOrDefault(
                            item => item.Id.Equals("sc_beach_interstate4"));
                    if (specialItem != null)
                    {
                        return specialItem;
                    }
                }
                if (Scene.Instance.SceneName.Equals("grandcanyon"))
                {
                    var specialItem =
                        availableSpecialItems.SingleOrDefault(
                            item => item.Id.Equals("sc_grandcanyon_interstate5"));
                    if (specialItem != null)
                    {
                        return specialItem;
                    }
                }
            }
            // Next's upper bound is exclusive, so the index is always valid; the caller guarantees
            // the list is non-empty.
            return availableSpecialItems.ElementAt(random.Next(0, availableSpecialItems.Count()));
        }

        private List<Set> FilterOutSmallItems(IEnumerable<Set> sets)
        {
            if (Application.isMobilePlatform)
            {
                return
                    sets.Where(set => set.Items.All(item => IsItemSmall(item) == false))
                        .ToList();
            }
            return sets.ToList();
        }

        private bool IsItemSmall(Item item)
        {
            var spriteRenderer = item.GetComponent<SpriteRenderer>();
            // Bounds size in world units times pixels per unit gives pixel size. For example, 0.5
            // by 0.4 units at 100 ppu is 50 by 40, both within 60, so the item counts as small.
            // Each item needs a SpriteRenderer.
            var width = spriteRenderer.bounds.size.x * spriteRenderer.sprite.pixelsPerUnit;
            var height = spriteRenderer.bounds.size.y * spriteRenderer.sprite.pixelsPerUnit;
            return width <= 60f && height <= 60f;
        }

        private static List<Set> FilterInBounds(IEnumerable<Set> sets)
        {
            // Silhouette mode checks item positions against a separate bounds area.
            var bounds = SceneLevels.ItemMode == ItemMode.Silhouette
                ? MonoBehaviourSingleton<ItemClip>.Instance.silhouetteBounds
                : MonoBehaviourSingleton<ItemClip>.Instance.bounds;
            return sets.Where(set => set.Items.All(item => bounds.Contains(item.transform.position)))
                .ToList();
        }

        private void ShowItemList()
        {
            // Item modes other than Word and Silhouette show no list.
            switch (SceneLevels.ItemMode)
            {
                case ItemMode.Word:
                    ShowItemListForItemModeWord();
                    break;
                case ItemMode.Silhouette:
                    ShowItemListForItemModeSilhouette();
                    break;
            }
        }

        private void ShowItemListForItemModeWord()
        {
            // Screens under 768 pixels tall use the small list, and the unused variant is
            // deactivated.
            var isSmallRequested = Screen.height < 768;
            var itemList = GetItemList(isSmallRequested);
            if (itemList != null)
            {
                itemList.FillItemList(setQueue);
            }
            var otherItemList = GetItemList(isSmallRequested == false);
            if (otherItemList != null)
            {
                otherItemList.SetActive(false);
            }
        }

        private void ShowItemListForItemModeSilhouette()
        {
            var itemListSilhouette = Object.FindObjectOfType<ItemListSilhouette>();
            if (itemListSilhouette != null)
            {
                itemListSilhouette.FillItemList(setQueue);
            }
        }

        private void OnSetCompleted()
        {
            var completedSets = selectedSets.Count(set => set.IsCompleted);
            log.DebugFormat("OnSetCompleted count {0} ItemCount {1}", completedSets, ItemCount);
            // Because Select caps ItemCount at the number of sets, completing every selected set
            // always reaches this equality.
            if (completedSets == ItemCount)
            {
                // all sets are completed
                messageService.Send("OnSceneComplete");
            }
        }

        private void OnShowHint()
        {
            // Candidates are selectable items that are neither found nor already hinted. ToList
            // keeps Count and ElementAt from re-running the query.
            IEnumerable<Item> items =
                selectedSets.SelectMany(
                    set => set.Items.Where(item => item.IsSelectable && item.IsFound == false && item.IsHint == false)).ToList();
            if (items.Any())
            {
                messageService.Send("ShowHintItem", items.ElementAt(random.Next(0, items.Count())));
            }
        }
    }
}
