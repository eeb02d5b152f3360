/*
 * Acts as the source pile, holding one template child per card, each named so it can be found and
 * parsed. Those templates are cloned into play with art from the chosen card back. RecreateCards
 * builds the templates from cardFronts, and CreateCard or GetRandomDeckCard instantiates copies
 * under this transform. currentBack is chosen in Awake and switched by SetDeck, and it decides the
 * cover and special-card sprites.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Com.SelteTro.Loaded8s.GameTable;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class CardsController : Pile
    {
        /// <summary>
        /// One back design: full fills the face of the 00 card, cutout goes on every other card's
        /// cover, and eight replaces the front of the 8L card.
        /// </summary>
        [Serializable]
        public class CardBack
        {
            public string name;
            public Sprite full;
            public Sprite cutout;
            public Sprite eight;
        }

        public List<CardBack> backs;

        /// <summary>
        /// Names still available to GetRandomDeckCard; each draw removes one.
        /// </summary>
        public List<string> deck;
        public List<Sprite> cardFronts;
        public GameObject prototype;
        public List<Card> cards;

        private CardBack currentBack;

        [Header("Testing")]
        public int backIndex = 0;

        void Awake()
        {
            // Throws if backIndex is outside backs, and must run before CreateCard or SetDeck,
            // which read currentBack.
            currentBack = backs[backIndex];
        }

        [ContextMenu("CreateRandom")]
        public Card GetRandomDeckCard()
        {
            if (deck.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so every index from 0
                // to Count-1 can be drawn.
                int index = UnityEngine.Random.Range(0, deck.Count);
                string randomName = deck[index];
                deck.RemoveAt(index);

                // A child named exactly like the drawn name must exist. The clone is reparented
                // without keeping world position and activated, since the template it copies need
                // not be active.
                Transform cardPrototypeTransform = this.transform.Find(randomName);
                GameObject cardInstance = Instantiate(cardPrototypeTransform.gameObject);
                cardInstance.transform.SetParent(this.transform, false);
                cardInstance.gameObject.SetActive(true);

                return cardInstance.GetComponent<Card>();
            }
            return null;
        }

        [ContextMenu("RecreateCards")]
        private void RecreateCards()
        {
            if(cards == null)
            {
                cards = new List<Card>();
            }

            //First clear out any old cards.
            while(cards.Count > 0)
            {
                Card card = cards[cards.Count - 1];
                cards.RemoveAt(cards.Count - 1);
                if(card != null)
                {
                    // Destroy is used during play, while edit mode needs DestroyImmediate because
                    // Destroy cannot run there.
                    if (Application.isPlaying)
                    {
                        Destroy(card.gameObject);
                    }
                    else
                    {
                        DestroyImmediate(card.gameObject);
                    }
                }
            }

            //Then create the cards from the card fronts.
            foreach (Sprite s in cardFronts)
            {
                GameObject cardInstance = Instantiate(prototype);
                cardInstance.transform.SetParent(this.transform, false);

                Image image = cardInstance.GetComponent<Image>();
                image.sprite = s;
                // Sprite names are reduced to the names other code checks for. Anything starting
                // 00 becomes 00 and anything starting 8L becomes 8L, so variant sprites of these
                // cards share one name.
                if(s.name.StartsWith("00"))
                {
                    cardInstance.name = "00";
                }
                else if(s.name.StartsWith("8L"))
                {
                    cardInstance.name = "8L";
                }
                else
                {
                    cardInstance.name = s.name;
                }
                cards.Add(cardInstance.GetComponent<Card>());
            }
        }

        public List<String> CreateRandomDeck()
        {
            List<String> cardsList = new List<String>();
            for(int i = 0; i < this.transform.childCount; i++)
            {
                Transform child = this.transform.GetChild(i);
                // Skips the prototype object and every 00 card, while all other children count,
                // including clones added by CreateCard. The list comes back in child order,
                // unshuffled, and deck is left unchanged.
                if(child.gameObject != prototype && child.name != "00")
                {
                    cardsList.Add(child.name);
                }
            }
            return cardsList;
        }

        public Card CreateCard(string cardName)
        {
            Card prototype = GetCard(cardName);

            //Create a copy of the prototype and clone its name.
            GameObject cardInstance = Instantiate(prototype.gameObject);
            // Instantiate appends (Clone) to the name; restoring the exact name keeps the card
            // findable and parsable by HandEvaluator.
            cardInstance.name = cardName;

            cardInstance.transform.SetParent(this.transform, false);
            cardInstance.gameObject.SetActive(true);

            Card card = cardInstance.GetComponent<Card>();

            //Set the card art based on the current card back.
            if (cardName == "00")
            {
                // The 00 card shows the full back as its face and hides its cover.
                card.me.sprite = currentBack.full;
                card.cover.color = Color.clear;
            }
            else
            {
                // Every other card gets the cutout cover, and 8L also takes the back's eight art.
                card.cover.sprite = currentBack.cutout;
                card.cover.color = Color.white;
                if (cardName == "8L")
                {
                    card.me.sprite = currentBack.eight;
                }
            }

            /**
             * A newly created card always starts in this pile.
             */
            PlaceCard(card);

            return card;
        }

        public Card GetCard(string cardName)
        {
            // Requires a child with exactly this name.
            return this.transform.Find(cardName).gameObject.GetComponent<Card>();
        }

        public bool SetDeck(string deckColor)
        {
            // Back names must match exactly; on no match currentBack stays unchanged and false is
            // returned.
            CardBack foundBack = backs.Find(back => { return back.name == deckColor; });
            if (foundBack != null)
            {
                currentBack = foundBack;
                // Only cards in the cards list are restyled; clones made by CreateCard keep the
                // back they were created with.
                foreach (Card card in cards)
                {
                    card.cover.sprite = currentBack.cutout;
                    if(card.name == "8L")
                    {
                        card.me.sprite = currentBack.eight;
                    }
                    else if(card.name == "00")
                    {
                        card.me.sprite = currentBack.full;
                        // As in CreateCard, the 00 card's cover stays clear over the full back.
                        card.cover.color = Color.clear;
                    }
                }
            }
            else
            {
                Debug.LogError("Attempting to set a deck color unknown to the cards controller: " + deckColor);
                return false;
            }
            return true;
        }

        public List<Card> GetAllCards()
        {
            // A new list is returned, so callers can change it without touching cards.
            List<Card> cardsList = new List<Card>();
            foreach (Card card in cards)
            {

                cardsList.Add(card.GetComponent<Card>());
            }
            return cardsList;
        }
    }
}
