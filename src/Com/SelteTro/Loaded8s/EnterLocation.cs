/*
 * A clickable city location. Start decides from the player's level and a few fixed rules per
 * location whether it is locked, then shows the matching lock icon, sprite and star count. A click
 * either enters the location or explains why it can't. Clicks come both from OnMouseUpAsButton on
 * a collider and from the event system's OnPointerClick, and both call Load. During the tutorial
 * every location except BannanaKabanna hides itself when enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s {
    public class EnterLocation : MonoBehaviour, IPointerClickHandler, IPointerDownHandler {
        public Image myImage;
        public Location myLocation;
        public BarStarsController barStarController;
        public Image lockImage;

        /// <summary>
        /// Locked until Start decides.
        /// </summary>
        private bool lockLocation = true;
		public bool comingSoon;
		private void OnMouseUpAsButton() {
			Load();
		}

		/// <summary>
		/// Set in the inspector. Start overrides it for ClubHouse, Montgomery and Mustang.
		/// </summary>
		public int lockedBelowLevel;

		void Start()
        {
			if(myLocation == Location.ClubHouse) {
				// ClubHouse opens at level 15, the same level at which CityController.SelectTeam
				// sends players there. Guests get 100000000, so the level check always locks it
				// for them.
				lockedBelowLevel = 15;
				if (PersistentData.instance.loginType == PersistentData.LoginType.GUEST) {
					lockLocation = true;
					lockedBelowLevel = 100000000;
				}

			}

			if (myLocation == Location.Montgomery) {
				lockedBelowLevel = 45;
			}

			if (myLocation == Location.Mustang) {
				lockedBelowLevel = 30;
			}

			// Unlocked when the level is at least the threshold: with a threshold of 15, level 15
			// unlocks and level 14 stays locked.
			if (lockedBelowLevel <= Toolbox.game.playerData.level) {
				lockLocation = false;
			} else {
				lockLocation = true;
			}

			// These four are always locked as coming soon, whatever the player's level.
			if (myLocation == Location.TrainStation || myLocation == Location.Montgomery || myLocation == Location.Mustang || myLocation == Location.Winwin) {
				lockLocation = true;
				comingSoon = true;
			}

			if (comingSoon)
				lockLocation = true;

			if (lockLocation)
				Lock();
			else
				Unlock();
           
            // Runs after Lock or Unlock so the sprite matches the final lock state.
            SetImage();
        }

		private void OnEnable() {
			if (Toolbox.game.playerData != null) {
				if (Toolbox.game.playerData.tutorial) {
					if (myLocation != Location.BannanaKabanna) {
						gameObject.SetActive(false);
					}
				}
			}
		}

		public void Load()
        {
            if (lockLocation) {

				// Message order: coming soon first, then the ClubHouse guest or team message, then
				// the level requirement.
				if (comingSoon) {
					Toolbox.message.OK("coming-soon");
				} else if (myLocation == Location.ClubHouse) {
					if (PersistentData.instance.loginType == PersistentData.LoginType.GUEST) {
						// Guests are offered a choice, with Toolbox.settings.Logout passed as the
						// action.
						Toolbox.message.PositiveNegative("guest-team", "back-to-login", "stay-as-guest", Toolbox.settings.Logout);
					} else {
						Toolbox.message.OK("team-play");
					}
				} else {
					Toolbox.message.OK("Bar unlocks at level " + lockedBelowLevel);
				}
			} else {
				// Tournament goes through the tournament system instead of a plain scene change.
				if (myLocation == Location.Tournament) {
					Toolbox.tournament.GoToTournament();
				} else {
					Toolbox.scene.GoToLocation(myLocation);
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData) {
			Load();
		}

		/// <summary>
		/// A tap loads once, on click; the press itself loads nothing.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData) {
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. It expects the
		/// lock image to be the first child of the canvas's first child.
		/// </summary>
		void Reset()
        {
            Canvas canvas = GetComponentInChildren<Canvas>();

            if(canvas != null){
                canvas.worldCamera = Camera.main;
                lockImage = canvas.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>();
            }          
        }

        public void Lock()
        {
            lockLocation = true;
            lockImage.enabled = true;
        }

        public void Unlock()
        {
            lockLocation = false;

            try
            {
                lockImage.enabled = false;
            }
            catch (System.Exception e)
            {
                // A failure here is logged instead of thrown.
                Debug.Log(e.Message);
            }
        }

        void SetImage()
        {
            try
            {
                // Without a CityController instance, the null reference is logged and the stars
                // are still set below.
                myImage.sprite = CityController.instance.GetImg(myLocation, lockLocation);
            }
            catch (System.NullReferenceException e)
            {
                Debug.Log(e);
            }

            // Only these three locations set stars. Others leave barStarController as it is.
            switch (myLocation)
            {
                case Location.Legacy:
                    barStarController.SetStars(1);
                    break;
                case Location.Montgomery:
                    barStarController.SetStars(3);
                    break;
                case Location.Mustang:
                    barStarController.SetStars(2);
                    break;
            }
        }
    }
}
