/*
 * Store items are kept as StoreItemData records that sort by price and then by realCost. Each
 * record is shown by a StoreItemView, which fills its labels and badges from the record and the
 * player's balance and reports clicks through onItemClicked. YonisItemView shows realCost in place
 * of price. YonisStore builds one view for each item whose id does not end in 'Y' and wires each
 * view's click to its inherited OnItemClicked. On purchase it maps the selected item's id to a
 * ProductIDs value and buys it as a consumable in-app purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Store {
    public class StoreItemData : System.IComparable<StoreItemData>
    {
        public int price;
        public int type;
        public string title;
        public string spriteId;
        public string id;
        public bool purchased;
        public bool bestOffer;
        /// <summary>
        /// Used as the secondary sort key and, in YonisItemView, as the amount that is displayed.
        /// </summary>
        public float realCost;

        public StoreItemData
        (
            int _price,
            int _type,
            string _title,
            string _spriteId,
            string _id,
            float _realCost,
            bool _bestOffer = false
        )
        {
            this.price = _price;
            this.type = _type;
            this.title = _title;
            this.spriteId = _spriteId;
            this.id = _id;
            this.realCost = _realCost;
            this.bestOffer = _bestOffer;
        }

        /// <summary>
        /// Orders by price and breaks ties with realCost. For example, two items at price 400 with
        /// realCost 0.99 and 1.99 give a negative result for the first, while price 400 against
        /// 1000 is negative whatever realCost holds.
        /// </summary>
        public int CompareTo(StoreItemData other)
        {
            int result = this.price.CompareTo(other.price);
            if (result == 0)
            {
                return this.realCost.CompareTo(other.realCost);
            }
            else
            {
                return this.price.CompareTo(other.price);
            }
        }
    }

    public class StoreItemView : MonoBehaviour
    {
        public Image itemImage;
        public Image selected;
        public Image owned;
        public Image notEnough;
        public Image yellowBackground;
        public Image bestOfferImg;

        public Text title;
        public Text price;

        public StoreItemData itemData;

        public delegate void ItemClickedEvent(StoreItemView storeItem);
        public ItemClickedEvent onItemClicked;
        /// <summary>
        /// Suffix added after a space to every amount shown, so a price of 400 reads "400 Y".
        /// </summary>
        public string currency = "Y";

        /// <summary>
        /// Keeps the record in itemData so later steps such as DoBuy can read the id. Optional
        /// widgets are filled only when they are assigned, but itemImage must be set.
        /// </summary>
        public virtual void Populate(StoreItemData data, PlayerData playerData, Sprite sprite)
        {
            this.itemData = data;
            if (title != null)
            {
                this.title.text = data.title;
                this.title.gameObject.SetActive(true);
            }
            if (price != null)
            {
                this.price.text = data.price.ToString() + " " + currency;
                this.price.gameObject.SetActive(true);
            }
            if (owned != null)
            {
                this.owned.gameObject.SetActive(itemData.purchased);
            }
            this.itemImage.sprite = sprite;
            // The notEnough badge is updated only for unpurchased items, by comparing the player's
            // myYonies with price. For a purchased item the badge keeps whatever state it already
            // had.
            if (!itemData.purchased)
            {
                if (playerData.myYonies < data.price)
                {
                    this.notEnough.gameObject.SetActive(true);
                }
                else
                {
                    this.notEnough.gameObject.SetActive(false);
                }
            }
            if (bestOfferImg != null)
            {
                this.bestOfferImg.gameObject.SetActive(data.bestOffer);
            }

        }

        public void Select()
        {
            selected.gameObject.SetActive(true);
        }

        public void DeSelect()
        {
            selected.gameObject.SetActive(false);
        }

        /// <summary>
        /// Passes this view to the handler so a listener knows which item was chosen. Nothing
        /// happens if no handler is attached.
        /// </summary>
        public void ItemClicked()
        {
            if (onItemClicked != null)
                onItemClicked(this);
        }
    }
    public class YonisItemView : StoreItemView
    {
        /// <summary>
        /// Runs the base fill first and then overwrites the price label, so a realCost of 1.99
        /// shows as "1.99 Y" instead of the integer price.
        /// </summary>
        public override void Populate(StoreItemData data, PlayerData playerData, Sprite sprite)
        {
            base.Populate(data, playerData, sprite);

            if (price != null)
            {
                this.price.text = data.realCost.ToString() + " " + currency;
                this.price.gameObject.SetActive(true);
            }
        }
    }

    public class YonisStore : StoreController
    {
        /// <summary>
        /// Reads the selected view's itemData.id, so currentlySelected must be set before this
        /// runs. An id that matches no case falls back to standard_400Y.
        /// </summary>
        protected override void DoBuy( System.Action<BuyItemResponse> callback)
        {
            Com.SelteTro.Loaded8s.ProductIDs id = Com.SelteTro.Loaded8s.ProductIDs.standard_400Y;
            switch(currentlySelected.itemData.id)
            {
                case "standard_400":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_400Y; break;
                case "standard_1000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_1000Y; break;
                case "standard_2500":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_2500Y; break;
                case "standard_7000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_7000Y; break;
                case "standard_15000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_15000; break;
                case "standard_25000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_25000; break;
                case "standard_60000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_60000; break;
                case "standard_140000":
                    id = Com.SelteTro.Loaded8s.ProductIDs.standard_140000; break;
            }
            GameController.Instance.IAPController.BuyConsumable(id);
        }

        /// <summary>
        /// Replaces the item list and player data and removes existing views through Clear. It then
        /// builds a fresh set of views and lets SelectAnItem pick the first selection.
        /// </summary>
        public override void Populate(List<StoreItemData> il, PlayerData pd)
        {
            this.items = il;
            this.playerData = pd;


            Clear();

            if (this.activeViews == null) { this.activeViews = new List<StoreItemView>(); }

            foreach (StoreItemData d in items)
            {
                // Items whose id ends in 'Y' are skipped. Each id must be non-empty, because its
                // last character is read directly.
                if (d.id [d.id.Length-1] == 'Y')
                {
                    continue;
                }
                // Clones the template under the template's own parent and keeps its local layout.
                // The clone is then activated, so it shows even if the template is inactive.
                GameObject newObj = GameObject.Instantiate(templateItemView.gameObject, templateItemView.transform.parent, false);
                newObj.SetActive(true);
                StoreItemView itemView = newObj.GetComponent<StoreItemView>();
                itemView.Populate(d, this.playerData, GetItemSprite(d));
                itemView.onItemClicked += OnItemClicked;
                activeViews.Add(itemView);
            }
            SelectAnItem();
        }
    }

}
