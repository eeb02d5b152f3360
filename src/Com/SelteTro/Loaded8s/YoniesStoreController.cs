/*
 * Builds a store panel with one instantiated item per entry in packsData, parented under content.
 * Each item is cloned from the prototype chosen by that entry's protoIndex and given its count,
 * its cost and its list position. Open and Close switch visibility between the open button and
 * this panel. When a pack is clicked, BuyYoniesClicked turns the view's meta back into an index
 * into packsData to find that pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    [RequireComponent(typeof(SlidingUIElement))]
    public class YoniesStoreController : MonoBehaviour
    {
        [System.Serializable]
        public class YoniesPack
        {
            public string packId;
            public int yonniesCount;
            public float cost;
            public int protoIndex;
        }

        public List<YoniesPack> packsData;
        public Button openButton;

        public Transform content;

        public GameObject[] prototypes;

        List<GameObject> createdObjects;

        void Start()
        {
            PopulateView();
        }

        public void Open()
        {
            openButton.gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public void Close()
        {
            openButton.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        void PopulateView()
        {
            // If the list already exists, the instances from an earlier build are destroyed and
            // removed before rebuilding, so packs are not shown twice. On the first call, the list
            // is only created.
            if (createdObjects != null)
            {
                while (createdObjects.Count > 0)
                {
                    Destroy(createdObjects[0]);
                    createdObjects.RemoveAt(0);
                }
            }
            else
            {
                createdObjects = new List<GameObject>();
            }
            for (int i = 0; i < packsData.Count; ++i)
            {
                var entry = packsData[i];

                // protoIndex must be a valid index into prototypes, so an entry with protoIndex 1
                // is cloned from prototypes[1].
                var packObject = Instantiate(prototypes[entry.protoIndex], content);
                createdObjects.Add(packObject);
                packObject.GetComponent<YoniesPackView>().Populate(entry.yonniesCount, entry.cost, i);
                packObject.SetActive(true);
            }
        }

        public void BuyYoniesClicked(YoniesPackView view)
        {
            // meta is cast to int and used as a position in packsData, so it must be less than
            // packsData.Count.
            int index = (int)view.meta;
            var data = packsData[index];
        }
    }
}
