/*
 * Holds a serializable list of item ids with counts, filled from a non-generic dictionary whose
 * keys become ids and whose values are converted to long. Lookups scan the list in order,
 * enumeration yields only the ids, and ToString joins every item for logging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Com.SelteTro.Loaded8s {

    [Serializable]
    public class ItemList : IEnumerable<string>
    {

        [SerializeField]
        List<Item> items;

        /// <summary>
        /// Iterating an IDictionary yields DictionaryEntry values; a value Convert.ToInt64 cannot
        /// handle throws out of the constructor.
        /// </summary>
        public ItemList(IDictionary itemData)
        {
            items = new List<Item>();

            foreach (var entry in itemData)
            {
                DictionaryEntry dentry = (DictionaryEntry)entry;
                items.Add(new Item(dentry.Key.ToString(), System.Convert.ToInt64(dentry.Value)));
            }

        }

        public ItemList()
        {
            items = new List<Item>();
        }

        /// <summary>
        /// Merges by replacing, not adding: with a:2 held, AddItems of {a:5, b:1} leaves a:5 and
        /// b:1. New ids go to the end, so enumeration keeps first-seen order.
        /// </summary>
        public void AddItems(IDictionary itemData)
        {
            foreach (var key in itemData.Keys)
            {
                var castKey = key.ToString();
                if (Contains(castKey))
                {
                    Item item = items.Find(delegate (Item i)
                    {
                        if (i.id == castKey)
                            return true;
                        else
                            return false;
                    });

                    if (item != null)
                        item.count = System.Convert.ToInt64(itemData[key]);
                }
                else
                {
                    items.Add(new Item(castKey, System.Convert.ToInt64(itemData[key])));
                }
            }
        }

        public bool Contains(string id)
        {
            foreach (var item in items)
            {
                if (item.id == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A missing id gives 0, the same as an id stored with count 0; Contains tells the two
        /// apart.
        /// </summary>
        public long GetCount(string id)
        {
            foreach (var item in items)
            {
                if (item.id == id)
                    return item.count;
            }
            return 0;
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (var item in items)
            {
                yield return item.id;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// For items a:5 and b:1 this gives "id: a, count: 5, id: b, count: 1"; an empty list gives
        /// "empty".
        /// </summary>
        public override string ToString()
        {
            if (items.Count == 0)
                return "empty";

            bool first = true;
            StringBuilder sb = new StringBuilder();
            foreach (var item in items)
            {
                if (first)
                    first = false;
                else
                    sb.Append(", ");

                sb.Append(item.ToString());
            }

            return sb.ToString();
        }

        [Serializable]
        public class Item
        {
            public string id;
            public long count;

            public Item(string id, long count)
            {
                this.id = id;
                this.count = count;
            }

            public override string ToString()
            {
                return "id: " + id + ", count: " + count;
            }
        }

    }
}
