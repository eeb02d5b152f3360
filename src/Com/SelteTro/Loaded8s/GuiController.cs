/*
 * Drives the card-table screen: it fills both players' profile panels, builds the table from a
 * prefab, and on each frame reads mouse input so the player can drag the hand pile's top card onto
 * a player pile or swipe downward to flip it. Moves are checked through CardGameController. An
 * illegal drop, or a release away from any pile, sends the card back to the hand. It also plays
 * the sound and card effects for an evaluated poker hand, lights pile highlights, and runs the
 * rematch countdown that ends in GameOver. DraggingCard and isGesturing carry the input state from
 * one frame to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;
using PokerHandType = Com.SelteTro.Loaded8s.GameTable.PokerHandType;

namespace Com.SelteTro.Loaded8s
{
	public class GuiController : MonoBehaviour
	{
		/// <summary>
		/// GetCardSprite searches these sprites by their exact names.
		/// </summary>
		public List<Sprite> cardsSprites;
		public ProfileController opponentProfileController;
		public ProfileController playerProfileController;
		public EndGameScreen endGameScreen;
		public GameObject gamePlayers;
		public Animator textEffectLayer;
		public Table table;
		public SpriteRenderer backgruond;
		public Text enemyDisplayName = null;
		/// <summary>
		/// Set back to true after an illegal move and to false after a legal drop; this class only
		/// writes it.
		/// </summary>
		bool isReadyForMoveInput = false;
        public SlidingUIElement rematchPopup;
		public Button backButton;
		public Image flipButton;
		public DisappearingUIElement waiting;
		public Sprite flipToBackSprite;
		public Sprite flipToFaceSprite;
		public Image skip;
		[SerializeField] AudioSource audioEffects;
		/// <summary>
		/// Indexed by poker hand type minus one in AnimateHand.
		/// </summary>
		public List<AudioClip> handsAudioClip;

        /// <summary>
        /// True while a swipe that began on a layer-12 collider is in progress; while set, raycast
        /// hits are ignored so the swipe cannot turn into a drop.
        /// </summary>
        bool isGesturing;
        /// <summary>
        /// World-space point where the swipe began; only its y is compared with the pointer to
        /// measure the swipe.
        /// </summary>
        Vector2 gestureStartPosition;
        [SerializeField] Image rematchButton;
        [SerializeField] Image newMatchButton;
        [SerializeField] GameObjectShake cameraShaker;
        [SerializeField] Table tablePrefab;

        public Card DraggingCard
		{
			get { return draggingCard; }
			set { draggingCard = value; }
		}

		public bool IsReadyForMoveInput
		{
			get { return isReadyForMoveInput; }
			set { isReadyForMoveInput = value; }
		}

		/// <summary>
		/// Fills the local player's panel from GameController data, but only when a GameController
		/// instance exists, then fills the opponent's panel from the arguments. The opponent's team
		/// ID must be numeric, since Int32.Parse throws otherwise, and an avatar key ending in "m"
		/// sets the male flag.
		/// </summary>
		public void SetDisplayNames(string enemyName, int enemyLvl, string oppTeamID, int oppYonis, string avatar = "a1m")
        {
            bool isAvatarMale = false;
            if (GameController.Instance)
            {
                // Stays 0 if reading the points throws; the exception is only logged.
                int fuel = 0;
                try
                {
                    fuel = GameController.Instance.playerData.juicePoints;
                } catch(Exception e)
                {
                    Debug.Log(e.ToString());
                }
                isAvatarMale = GameController.Instance.playerData.avatar.EndsWith("m");

                // The level used to index expData is capped at 99, so level 120 reads expData[99].
                playerProfileController.UpdateProfile(
                    GameController.Instance.playerData.displayName, 
                    GameController.Instance.playerData.experience,
                    GameController.Instance.expData[GameController.Instance.playerData.level > 99 ? 99 : GameController.Instance.playerData.level],
                    GameController.Instance.playerData.level, 
                    GameController.Instance.playerData.myYonies,
                    fuel,
                    AvatarController.Instance.GetSprite(GameController.Instance.playerData.avatar),
                    isAvatarMale,
                    TeamGlobalController.Instance.GetTeamSprite(GameController.Instance.playerData.teamId));
            }

            // Reused for the opponent: true only when their avatar key ends in "m", as the default
            // "a1m" does.
            isAvatarMale = avatar.EndsWith("m");

            // The opponent panel gets fixed progress values of 0 experience out of 50.
            opponentProfileController.UpdateProfile(
                enemyName, 
                0,
                50,
                enemyLvl,
                oppYonis,
                -1, //special flag to hide boosters left
				AvatarController.Instance.GetSprite(avatar),
				isAvatarMale,
				TeamGlobalController.Instance.GetTeamSprite(Int32.Parse(oppTeamID)));
		}

		[SerializeField] Timer timer;
		public Timer Timer
		{
			get { return timer; }
			set { timer = value; }
		}

		int deckColor = 1;

		/// <summary>
		/// Clamped to 1..5: 0 becomes 1, 7 becomes 5, 3 stays 3.
		/// </summary>
		public int DeckColor
		{
			get { return deckColor; }
			set
			{
				if (value < 1)
				{
					deckColor = 1;
				}
				else if (value > 5)
				{
					deckColor = 5;
				}
				else
				{
					deckColor = value;
				}
			}
		}

		/// <summary>
		/// Registers this instance as CardGameController's GuiController so other code can reach it
		/// through that singleton. It also empties the turn timer fill, turns the global UI off and
		/// hides the new-match button until GameOver shows it.
		/// </summary>
		void Start()
		{
			Timer.TimerFiller.fillAmount = 0;
			CardGameController.Instance.GuiController = this;
            Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
            newMatchButton.gameObject.SetActive(false);
        }

        void Update()
		{
			HandleDraggingAndGesturing();
		}

		/// <summary>
		/// Succeeds only when DraggingCard is already set. The input loop assigns the hand's top
		/// card before calling this, so the card snaps to the pointer and true is returned; with no
		/// card being dragged, it logs and returns false.
		/// </summary>
		public bool StartDragging(Card card)
		{
			if (CardGameController.Instance.GuiController.DraggingCard == null)
			{
				Debug.Log("Card.SendToPile: Card can't start being dragged since a card is already being dragged", CardGameController.Instance.GuiController.DraggingCard);
				return false;
			}
			else
			{
				DraggingCard = card;
				MoveCardtoMousePointer(card);
				return true;
			}
		}

        /// <summary>
        /// The card following the pointer, or null; cleared on a legal drop, on an illegal one and
        /// in ResetHandCard.
        /// </summary>
        Card draggingCard;
        /// <summary>
        /// Seconds the rematch countdown runs before GameOver is called.
        /// </summary>
        float rematchTime = 25;
        /// <summary>
        /// Lets GameOver send the end-game analytics event only on its first call for this
        /// controller.
        /// </summary>
        bool reportEndGame = true;

        [SerializeField] Timer rematchTimer;

		/// <summary>
		/// Expects a card on the hand pile; restores its rotation and drops any drag or swipe in
		/// progress.
		/// </summary>
		public void ResetHandCard()
		{
			table.playerHandPile.GetTopCard().ResetRotation();
			isGesturing = false;
			DraggingCard = null;
		}

		/// <summary>
		/// Reports the wrong move to the tutorial, returns the hand's top card to the hand pile and
		/// accepts move input again.
		/// </summary>
		public void IllegalMoveReset()
		{
			TutorialDispatcher.WrongMove();

			table.playerHandPile.GetTopCard().MoveToPile(table.playerHandPile, false);

			DraggingCard = null;
			IsReadyForMoveInput = true;
        }

        /// <summary>
        /// Text effect and clip are picked from the hand type at once; the per-type card effects
        /// run in a delayed callback. Flush and RoyalFlush wait 3 seconds before it, all other
        /// types 0.
        /// </summary>
        public void AnimateHand(PlayerPile pile)
        {
            float timeToStartAnimation = 0;
            this.textEffectLayer.SetInteger("TextEffectNumber", (int)pile.pokerHandType);
            this.textEffectLayer.SetTrigger("Play");
            // A hand type value of 1 plays handsAudioClip[0], so the list needs one clip per type
            // counting from 1.
            audioEffects.clip = handsAudioClip[Convert.ToInt32(pile.pokerHandType) - 1];
            audioEffects.Play();

            if (pile.pokerHandType == PokerHandType.Flush || pile.pokerHandType == PokerHandType.RoyalFlush)
            {
                timeToStartAnimation = 3;
            }
            else
            {
                timeToStartAnimation = 0;
            }

            // The callbacks capture timeToStartAnimation, so the += below delays follow-up effects
            // from its current value: 0 + 1 = 1 second for FullHouse, 0 + 2 = 2 seconds for
            // Loaded8s.
            StartCoroutine(CardGameController.WaitFor(timeToStartAnimation, () =>
            {
                switch (pile.pokerHandType)
                {
                    case PokerHandType.Pair:
                        pile.EvaluatedHand[0].Shaker.StartShake();
                        pile.EvaluatedHand[1].Shaker.StartShake();
                        break;
                    case PokerHandType.TwoPair:
                        // Both cards of the first pair take the first card's shake duration and
                        // magnitude.
                        pile.EvaluatedHand[0].Shaker.StartShake(duration: pile.EvaluatedHand[0].Shaker.duration, magnitude: pile.EvaluatedHand[0].Shaker.magnitude);
                        pile.EvaluatedHand[1].Shaker.StartShake(duration: pile.EvaluatedHand[0].Shaker.duration, magnitude: pile.EvaluatedHand[0].Shaker.magnitude);
                        pile.EvaluatedHand[2].Shaker.StartShake();
                        pile.EvaluatedHand[3].Shaker.StartShake();
                        break;
                    case PokerHandType.ThreeOfaKind:
                        pile.EvaluatedHand[0].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[1].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[2].LightningAnimator.SetTrigger("ActivateAnimation");
                        break;
                    case PokerHandType.Straight:
                        AnimateStraight(pile, timeToStartAnimation);
                        break;
                    case PokerHandType.Flush:
                        AnimateFlush(pile, timeToStartAnimation);
                        break;
                    case PokerHandType.FullHouse:
                        float fullHouseShakeTime = 1.0f;
                        pile.EvaluatedHand[0].Shaker.StartShake(fullHouseShakeTime);
                        pile.EvaluatedHand[1].Shaker.StartShake(fullHouseShakeTime);
                        pile.EvaluatedHand[2].Shaker.StartShake(fullHouseShakeTime);
                        pile.EvaluatedHand[3].Shaker.StartShake(fullHouseShakeTime);
                        pile.EvaluatedHand[4].Shaker.StartShake(fullHouseShakeTime);
                        StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += fullHouseShakeTime, () =>
                        {
                            pile.EvaluatedHand[0].LightningAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[1].LightningAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[2].LightningAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[3].LightningAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[4].LightningAnimator.SetTrigger("ActivateAnimation");
                        }));
                        break;
                    case PokerHandType.FourOfaKind:
                        pile.EvaluatedHand[0].FireAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[1].FireAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[2].FireAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[3].FireAnimator.SetTrigger("ActivateAnimation");
                        break;
                    case PokerHandType.StraightFlush:
                        AnimateStraight(pile, timeToStartAnimation);
                        AnimateFlush(pile, timeToStartAnimation);
                        break;
                    // timeToStartAnimation is still 3 here, so after the outer wait
                    // AnimateStraight schedules its later cards with delays of 3.3, 3.6, 3.9 and
                    // 4.2.
                    case PokerHandType.RoyalFlush:
                        cameraShaker.StartShake();
                        AnimateStraight(pile, timeToStartAnimation);
                        AnimateFlush(pile, timeToStartAnimation);
                        break;
                    case PokerHandType.Loaded8s:
                        cameraShaker.StartShake();
                        pile.EvaluatedHand[0].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[1].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[2].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[3].LightningAnimator.SetTrigger("ActivateAnimation");
                        pile.EvaluatedHand[4].LightningAnimator.SetTrigger("ActivateAnimation");
                        StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += 2, () =>
                        {
                            pile.EvaluatedHand[0].FireAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[1].FireAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[2].FireAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[3].FireAnimator.SetTrigger("ActivateAnimation");
                            pile.EvaluatedHand[4].FireAnimator.SetTrigger("ActivateAnimation");
                        }));
                        break;
                }
            }));
        }

        /// <summary>
        /// Shows the rematch button and timer, hides new match, and starts the countdown that calls
        /// GameOver when it runs out.
        /// </summary>
        internal void RematchTime()
        {
            rematchTimer.EnableTimer();
            rematchButton.gameObject.SetActive(true);
            newMatchButton.gameObject.SetActive(false);
            StartCoroutine(WaitForRematch(rematchTime));
        }

        /// <summary>
        /// Replaces any current table with a new tablePrefab instance parented to this object.
        /// CreateDrawDeck, Quickplay and Tutorial games get a draw pile created filled without
        /// blanks; other game types keep the prefab's settings.
        /// </summary>
        public void CreateTable()
        {
            if (table != null)
            {
                GameObject.Destroy(table.gameObject);
            }

            table = Instantiate<Table>(tablePrefab);
            table.transform.parent = this.transform;

            if (CardGameController.Instance.GameType == GameType.CreateDrawDeck)
            {
                table.drawPile.CreateFilled = true;
                table.drawPile.FillBlanks = false;
            }

            else if (CardGameController.Instance.GameType == GameType.Quickplay || CardGameController.Instance.GameType == GameType.Tutorial)
            {
                table.drawPile.CreateFilled = true;
                table.drawPile.FillBlanks = false;
            }
        }

        /// <summary>
        /// Needs exactly five flags, one per player pile; any other length only logs an error.
        /// </summary>
        public void SetGlowies(bool[] pilesGlowyStatuses)
        {
            if (pilesGlowyStatuses.Length != 5)
                Debug.LogError("TutorialPlayerFocusController.SetGlowies(): Given array is not of length 5");
            else
            {
                for (int i = 0; i < pilesGlowyStatuses.Length; i++)
                {
                    PlayerPile pile = table.playerPiles[i];

                    // Places the highlight over the pile's top card, slightly nearer in z. With 3
                    // cards it sits two cardPosOffset steps from the pile; with 0 or 1 card it
                    // sits at the pile itself.
                    pile.glowy.transform.position = pile.transform.position + pile.cardPosOffset * (pile.Count == 0 ? 0 : pile.Count - 1) + new Vector3(0, 0, -0.01f);

                    pile.glowy.SetActive(pilesGlowyStatuses[i]);
                }
            }
        }

        /// <summary>
        /// Same five-entry rule as SetGlowies, but this only toggles the win highlights without
        /// moving them.
        /// </summary>
        public void SetWinGlowies(bool[] winPiles)
        {
            if (winPiles.Length != 5)
                Debug.LogError("TutorialPlayerFocusController.SetGlowies(): Given array is not of length 5");
            else
            {
                for (int i = 0; i < winPiles.Length; i++)
                {
                    PlayerPile pile = table.playerPiles[i];
                    pile.winGlowy.SetActive(winPiles[i]);
                }
            }
        }

		/// <summary>
		/// Turns off the move highlights of the first five piles; win highlights are left as they
		/// are.
		/// </summary>
		public void StopAllGlowy()
		{
			for (int i = 0; i < 5; i++)
			{
				table.playerPiles[i].glowy.SetActive(false);
			}
		}

		/// <summary>
		/// Returns the first sprite whose name matches exactly, or null if none does.
		/// </summary>
		public Sprite GetCardSprite(string name)
		{
			foreach (Sprite sprite in cardsSprites)
			{
				if (sprite.name == name)
				{
					return sprite;
				}
			}
			return null;
		
		}

        /// <summary>
        /// Fires the first card's lightning at once and the next four at EffectStepLength steps
        /// after timeToStartAnimation: with 0 and the default 0.3, at 0.3, 0.6, 0.9 and 1.2.
        /// Returns the last delay scheduled; EvaluatedHand needs five cards.
        /// </summary>
        float AnimateStraight(PlayerPile pile, float timeToStartAnimation, float EffectStepLength = 0.3f)
        {
            pile.EvaluatedHand[0].LightningAnimator.SetTrigger("ActivateAnimation");
            StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += EffectStepLength, () =>
            {
                pile.EvaluatedHand[1].LightningAnimator.SetTrigger("ActivateAnimation");
            }));
            StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += EffectStepLength, () =>
            {
                pile.EvaluatedHand[2].LightningAnimator.SetTrigger("ActivateAnimation");
            }));
            StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += EffectStepLength, () =>
            {
                pile.EvaluatedHand[3].LightningAnimator.SetTrigger("ActivateAnimation");
            }));
            StartCoroutine(CardGameController.WaitFor(timeToStartAnimation += EffectStepLength, () =>
            {
                pile.EvaluatedHand[4].LightningAnimator.SetTrigger("ActivateAnimation");
            }));

            return timeToStartAnimation;
        }

        float AnimateFlush(PlayerPile pile, float timeToStartAnimation)
        {
            Debug.Log("(int)pile.EvaluatedHand[0].Suit == " + (int)pile.EvaluatedHand[0].Suit);
            return timeToStartAnimation;
        }

		/// <summary>
		/// Converts the pointer to world space at the card's current screen depth, then pins z to
		/// -1.
		/// </summary>
		void MoveCardtoMousePointer(Card card)
		{
            Vector3 mousePoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint( card.transform.position).z);
            Vector3 cardPosition = Camera.main.ScreenToWorldPoint(mousePoint);
            cardPosition.z = -1;

            card.transform.position = cardPosition;
        }

		/// <summary>
		/// Casts from the pointer's world point along +z; when nothing is hit, the result's
		/// collider is null, which callers check.
		/// </summary>
		RaycastHit2D RaycastMouseOnLayer()
		{
			return Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward);
		}

        /// <summary>
        /// Snaps the card to a side by its y angle: from 90 to 270 degrees it is concealed,
        /// otherwise revealed, and the flip button then offers the opposite flip. In a tutorial,
        /// Swiped is reported only when the card actually changed side.
        /// </summary>
        void FinishGesturing()
        {
            Card card = table.playerHandPile.GetTopCard();
            isGesturing = false;
            if (card.transform.eulerAngles.y >= 90 && card.transform.eulerAngles.y <= 270)
            {
				var wasRevealed = false;
				if (CardGameController.Instance.GameType == GameType.Tutorial && (card.Revealed))
				{
					wasRevealed = true;
				}

                card.ConcealCard();

				flipButton.sprite = flipToFaceSprite;

				if (wasRevealed)
				{
					TutorialDispatcher.Swiped();
				}
			}
			else
			{
				var wasConcealed = false;
				if (CardGameController.Instance.GameType == GameType.Tutorial && !(card.Revealed))
				{
					wasConcealed = true;
				}

				card.RevealCard();

				flipButton.sprite = flipToBackSprite;

				if (wasConcealed)
				{
					TutorialDispatcher.Swiped();
				}
			}
		}

		/// <summary>
		/// Runs every frame, but only while CardGameController is ready for PlayTurn input. At most
		/// one of the press-on-hand, hold-while-dragging, release-over-pile, press-elsewhere and
		/// hold-while-swiping branches runs per frame, in that order of priority.
		/// </summary>
		void HandleDraggingAndGesturing()
		{
			bool hitHand = false;
			PlayerPile pile = null;
			RaycastHit2D ray = RaycastMouseOnLayer();

			// Mid-swipe, hitHand and pile stay false and null whatever the ray hits.
			if (ray.collider != null && !isGesturing)
			{
				hitHand = ray.collider.gameObject == table.playerHandPile.gameObject;
				pile = ray.collider.gameObject.GetComponent<PlayerPile>();
			}

			if(CardGameController.Instance.IsReadyForInput(InputType.PlayTurn))
			{
				//Start Dragging the top card of the Hand Pile if the player clicked on the Hand Pile.
				if (Input.GetMouseButtonDown(0) && hitHand)
				{
					// A second press while a card is still dragged only logs.
					if (DraggingCard == null)
					{
						DraggingCard = table.playerHandPile.GetTopCard();
						if (DraggingCard != null)
						{
							StartDragging(DraggingCard);
						}
						else
						{
							Debug.Log("GuiController.Update: Could not start dragging since there is no card in the PlayerHandPile.", table.playerHandPile.gameObject);
						}
					}
					else
					{
						Debug.Log("GuiController.Update: Could not start dragging since you're already dragging a card.", DraggingCard.gameObject);
					}
				}
				else if (Input.GetMouseButton(0) && DraggingCard != null)
				{
					MoveCardtoMousePointer(DraggingCard);
				}
				else if (Input.GetMouseButtonUp(0) && pile != null)
				{
					// The move is checked for the hand's top card even when no drag was started;
					// notDragging is then true and passed on to MoveToPile.
					if (CardGameController.Instance.CheckPlayerMove(table.playerHandPile.GetTopCard(), pile))
					{
						var notDragging = DraggingCard == null;
						if (table.playerHandPile.GetTopCard() != null)
						{
							table.playerHandPile.GetTopCard().MoveToPile(pile, notDragging);
						}

						DraggingCard = null;
						IsReadyForMoveInput = false;
					}
					else
					{
						IllegalMoveReset();
					}
				}
                else if (Input.GetMouseButtonDown(0) && !isGesturing)
                {
                    gestureStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    if (ray.collider != null)
                        isGesturing = ray.collider.gameObject.layer == 12;
                }

                else if (Input.GetMouseButton(0) && isGesturing)
                {
                    float newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
                    if (newPos < gestureStartPosition.y)
                    {
                        // Only downward movement up to gestureMinLength turns the card; beyond
                        // that, the last angle stays. With gestureMinLength 3, a drop of 1.5 gives
                        // 90 degrees for a revealed card and 270 for a concealed one, which starts
                        // from 180.
                        if (gestureStartPosition.y - newPos <= gestureMinLength)
                        {
                            Card card = table.playerHandPile.GetTopCard();
                            Quaternion currentQuaternion = card.transform.rotation;
                            float newRotation = Mathf.Abs((180 / gestureMinLength) * (gestureStartPosition.y - newPos) + (card.Revealed ? 0 : 180));

                            // In the back-facing range the front sprite is mirrored horizontally.
                            if (newRotation >= 90 && newRotation <= 270)
                            {
                                card.cardFront.GetComponent<SpriteRenderer>().flipX = true;
                            }
                            else
                            {
                                card.cardFront.GetComponent<SpriteRenderer>().flipX = false;
                            }

                            card.transform.eulerAngles = new Vector3(currentQuaternion.eulerAngles.x, newRotation, currentQuaternion.eulerAngles.z);
                        }
                    }
                }

                //UNDO Drag if the player releases his mouse button before dropping the card in a Player Pile.
                if (DraggingCard != null && !Input.GetMouseButton(0))
                {
                    IllegalMoveReset();
                }

                // A swipe ends on release even if the pointer went back up, so FinishGesturing
                // decides the side from the last angle set.
                if (isGesturing && !Input.GetMouseButton(0))
                    FinishGesturing();
            }
		}

        /// <summary>
        /// World-space swipe distance that maps to a full 180-degree turn.
        /// </summary>
        [SerializeField] float gestureMinLength = 3f;

        /// <summary>
        /// Enables the back button, stops the rematch timer, hides rematch and shows new match only
        /// when myYonies covers tableCost. It runs after the countdown and may also be called
        /// directly; analytics are sent only on the first call.
        /// </summary>
        internal void GameOver()
        {
            if(reportEndGame)
            {
                MixpanelAnalytics.EndGame();
            }

            reportEndGame = false;

            backButton.interactable = true;

            rematchTimer.DisableTimer();

            rematchButton.gameObject.SetActive(false);

            if (GameController.Instance.playerData.myYonies >= GameController.Instance.tableCost)
            {
                newMatchButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Counts down by Time.deltaTime each frame and shows the remaining time against the full
        /// time, clamped at 0, then calls GameOver. With 0.02 left and a 0.03 frame, the display
        /// shows 0.
        /// </summary>
        IEnumerator WaitForRematch(float time)
        {
            float fullTime = time;

            while (time > 0)
            {
                time -= Time.deltaTime;
                rematchTimer.SetTimer(time > 0 ? time : 0, fullTime);
                yield return null;
            }

            GameOver();
        }
    }
}
