using UnityEngine;
using System.Collections.Generic;


namespace Com.SelteTro.Loaded8s
{
	/// <summary>
	/// DrawPile.
	/// </summary>
	public class DrawPile : Pile 
	{

		/// <summary>
		/// Fill the drawpile in with cards at application start, or 
		/// wait for CreateDrawDeck to create cards.
		/// </summary>
		[SerializeField]
		private bool createFilled;

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Com.SelteTro.Loaded8s.DrawPile"/> create filled.
		/// </summary>
		/// <value><c>true</c> if create filled; otherwise, <c>false</c>.</value>
		public bool CreateFilled
		{
			set { createFilled = value; }
			get { return  createFilled; }
		}

		[SerializeField]
		private bool isTopCardPulsing;

		/// <summary>
		/// Time.time when pulsing began; Update measures the phase of the sine from it.
		/// </summary>
		private float pulsationStartTime;

		[SerializeField]
		private float speed = 1.0f;

		[SerializeField]
		private float deltaMax = 1.0f;

		private Vector3 basicCardScale;

		/// <summary>
		/// If true create all blank cards.
		/// </summary>
		private bool fillBlanks = true; 

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Com.SelteTro.Loaded8s.DrawPile"/> fill blanks.
		/// </summary>
		/// <value><c>true</c> if fill blanks; otherwise, <c>false</c>.</value>
		public bool FillBlanks
		{
			set { fillBlanks = value; }
			get { return fillBlanks; }
		}


		/// <summary>
		/// The single game set cards.
		/// </summary>
		private List<string> singleGameSetCards = new List<string>
		{
			"3H", "3C", "9C", "QD", "4D", 
			"KH", "7H", "AH", "8S", "JC", 
			"4H", "4S", "AC", "2S", "8L", 
			"QH", "4C", "QC", "8H", "0H", 
			"7S", "5S", "KC", "JH", "5D", 
			"0D", "6C", "QS", "7C", "JS", 
			"6D", "3D", "5C", "2H", "6H", 
			"JD", "9D", "3S", "8D", "9H", 
			"9S", "AD", "2D", "5H", "2C", 
			"KS", "6S", "AS", "8C", "0S", 

			"00", "00", "00" 
		};

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			if (CreateFilled)
			{
				FillDrawPile(singleGameSetCards);
				if (CardGameController.Instance.GameType == GameType.CreateDrawDeck)
				{
					Debug.Log("DrawPile.Start(): Game is on break. You may copy the drawpile now. (If you replace it, don't forget to connect it to GuiController.)", gameObject);
					// Pauses the editor so the filled pile can be copied while the game is in the
					// CreateDrawDeck mode.
					Debug.Break();
				}
			}

		}

		void Update()
		{
			if (isTopCardPulsing)
			{
				float t = Time.time - pulsationStartTime;

				if (CardGameController.Instance.GuiController.table != null)
				{
					Card topCard;
					if ((topCard = CardGameController.Instance.GuiController.table.playerHandPile.GetTopCard()) != null)
						topCard.transform.localScale = (basicCardScale * (Mathf.Sin(t * speed - Mathf.PI / 2)) * deltaMax) + (basicCardScale * (1f + deltaMax));
				}
			}

		}

		public void StartPulsing()
		{
			if (CardGameController.Instance.GuiController.table == null)
			{
				Debug.LogError("DrawPile.StartPulsing(): Can't start pulsing with no table ready", CardGameController.Instance.GuiController.gameObject);
				return;
			}

			Card topCard;
			if ((topCard = CardGameController.Instance.GuiController.table.playerHandPile.GetTopCard()) == null)
			{
				Debug.LogError("DrawPile.StartPulsing(): Can't start pulsing with no table or no cards in the draw pile", gameObject);
				return;
			}

			basicCardScale = topCard.transform.localScale;
			pulsationStartTime = Time.time;
			isTopCardPulsing = true;
		}

		public void StopPulsing()
		{
			// Cleared first, so pulsing stops even with no table or no card left in the hand.
			isTopCardPulsing = false;
			if (CardGameController.Instance.GuiController.table == null)
			{
				Debug.LogError("DrawPile.StartPulsing(): Can't start pulsing with no table ready", CardGameController.Instance.GuiController.gameObject);
				return;
			}

			Card topCard;
			if ((topCard = CardGameController.Instance.GuiController.table.playerHandPile.GetTopCard()) == null)
			{
				Debug.LogError("DrawPile.StartPulsing(): Can't start pulsing with no table or no cards in the draw pile", gameObject);
				return;
			}

			// Restores the scale saved by StartPulsing; it only matches if the same card is still
			// on top of the hand.
			topCard.transform.localScale = basicCardScale;
		}

		/// <summary>
		/// Fills the draw pile at the start of the game or at the resetting between rounds
		/// </summary>
		private void FillDrawPile(List<string> setCards)
		{
			// remove any  cards before filling
			RemoveAllCards();

			// Walks the list from the last index down to 0, so setCards[52] is created first and
			// setCards[0] last; this always runs 53 times unless the short-list break below is
			// hit.
			for (int i = 52; i >= 0; i--)
			{
				// only create hidden cards if we have nothing else available
				if (FillBlanks)
				{
					// Each card is made from the name built by NumbersToCardName(0, 0), so the
					// pile holds 53 identical cards whatever setCards contains.
					Card.CreateCard(Card.NumbersToCardName(0, 0), this, false);
				}
				else
				{
					if (setCards.Count != 53)
					{
						Debug.LogError("DrawPile.FillDrawPile: Number of cards in setCards must be 53");

						// With a short list, indices at or above the list length are never read: a
						// list of 50 stops once i drops below 3, so the guard only blocks indices
						// below 53 - Count.
						if (i < 53 - setCards.Count)
							break;
					}

					Card.CreateCard(setCards[i], this, false);
				}
			}
		}
	}
}
