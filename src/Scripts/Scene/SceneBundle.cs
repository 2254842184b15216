/*
 * Holds a downloaded scene's items and its inspector-authored sets, where each set is an id plus a
 * comma-separated list of item ids; Init turns these into Set objects and points each item back to
 * its set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scripts.Scene;
using Scripts.Spline;

namespace Scripts.Scene
{
    public class SceneBundle : MonoBehaviour
    {
        [Serializable]
        public struct SerializableSet
        {
            public string id;
            public string items;
        }

        public string info;

        public List<SerializableSet> SerializableSets = new List<SerializableSet>();

        public List<Item> Items { get; set; }
        public List<Set> Sets { get; set; }
        
        public void Init()
        {
            Items = GetComponentsInChildren<Item>(true).ToList();
            Sets = new List<Set>();
            foreach (var serializableSet in SerializableSets)
            {
                // Inactive children were included above; empty entries are dropped but ids are not
                // trimmed, so "a, b" looks up " b", and an unknown id gives null, which makes the
                // item.Set assignment throw.
                var itemIds = serializableSet.items.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                var items = itemIds.Select(s => GetItem(s)).ToList();
                var set = new Set
                {
                    Id = serializableSet.id,
                    Items = items
                };
                foreach (var item in items)
                {
                    item.Set = set;
                }
                Sets.Add(set);
            }
        }

        /// <summary>
        /// Null when no item has the id; more than one match throws.
        /// </summary>
        public Item GetItem(string id)
        {
            return Items.SingleOrDefault(item => item.Id.Equals(id));
        }
    }
}
