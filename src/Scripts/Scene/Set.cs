/*
 * Groups items under one id and tracks how many of them have been found, producing the label text
 * shown for the group.
 */
using System.Collections.Generic;

namespace Scripts.Scene
{
    public class Set : IIdentifier
    {
        public bool IsCompleted
        {
            get
            {
                // False while Items is null; an empty list counts as completed.
                return Items != null && Items.TrueForAll(item => item.IsFound);
            }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public List<Item> Items { get; set; }

        public int Index { get; set; }
        public WordItem WordItem { get; set; }
        public string Id { get; set; }

        public void OnItemFound(Item item)
        {
            // Index stops at Count - 1, so the remaining count in the text never drops below 1.
            if (Index < Count - 1) // there are more items to find
            {
                Index++;
            }
        }

        public void Reset()
        {
            Index = 0;
            WordItem = null;
            foreach (var item in Items)
            {
                item.Reset();
            }
        }

        public string GetText()
        {
            // With Id "key", 3 items and Index 1 this gives "key2"; a single-item set shows only
            // its id.
            return Count > 1 ? string.Format("{0}{1}", Id, Count - Index) : Id;
        }

        public string GetAltText()
        {
            return Count > 1 ? string.Format("{0}{1}Alt", Id, Count - Index) : Id + "Alt";
        }
        
        public override string ToString()
        {
            return string.Format("{0}:{1} Items", Id, Count);
        }
    }
}
