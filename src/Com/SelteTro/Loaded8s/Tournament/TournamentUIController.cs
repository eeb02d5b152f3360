/*
 * Drives the tournament screen. It switches among the main, brackets and learn-more panels by
 * chaining fade callbacks. It zooms the bracket view into a quadrant or onto the trophy through
 * ScalingUIElement. While zoomed, the front buttons and elementsToHide are hidden and
 * TeamSlotView.zoomInView is set so every slot shows its score. Opening the brackets fills each
 * slot from Toolbox.tournament and enables the Pulsating component for the player's quadrant.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Tournament
{
	public class TournamentUIController : MonoBehaviour 
	{

		public float zoomScale = 1.8f;

		private State currentState;

		private TeamSlotView[] slotViews;

		public Pulsating a;
		
		public Pulsating b;
		
		public Pulsating c;
		
		public Pulsating d;

		public ScalingUIElement scaler;

		public DisappearingUIElement[] elementsToHide;

		public DisappearingUIElement main;
		public DisappearingUIElement brackets;
		public DisappearingUIElement learnMore;

		public TeamsInTournament tit;
		
		public GameObject frontButtons;

		public Text tournamentNameText;
		public Text tournamentNameText2;

		public Button enterButton;

		// Use this for initialization
		void Start()
		{
			// The global UI is switched off on entering this screen.
			Toolbox.globalUI.ChangeUIStatus(UIStatus.OFF);
			OpenMain();
		}

		public void BottomLeftClicked()
		{
			// Each zoom handler toggles: from Default it zooms in, and from any zoomed state,
			// including another quadrant, it returns to Default.
			if(currentState == State.Default)
			{
				scaler.ScaleFromBottomLeft(zoomScale);
				currentState = State.BotLeft;
				HideElements();
			}
			else
			{
				BackToDefault();
			}
		}
		
		public void BottomRightClicked()
		{
			if(currentState == State.Default)
			{
				scaler.ScaleFromBottomRight(zoomScale);
				currentState = State.BotRight;
				HideElements();
			}
			else
			{
				BackToDefault();
			}
		}
		
		public void TopLeftClicked()
		{
			if(currentState == State.Default)
			{
				scaler.ScaleFromTopLeft(zoomScale);
				currentState = State.TopLeft;
				HideElements();
			}
			else
			{
				BackToDefault();
			}
		}
		
		public void TopRightClicked()
		{
			if(currentState == State.Default)
			{
				scaler.ScaleFromTopRight(zoomScale);
				currentState = State.TopRight;
				HideElements();
			}
			else
			{
				BackToDefault();
			}
		}
		
		public void TrophyClicked()
		{
			if(currentState == State.Default)
			{
				// The trophy uses a smaller scale (1.5 with the default zoomScale) and a pivot
				// slightly above the centre.
				scaler.ScaleCustomPivot(zoomScale - .3f, new Vector2(.5f, .55f));
				currentState = State.Center;
				HideElements();
			}
			else
			{
				BackToDefault();
			}
		}

		public void Close()
		{
			Toolbox.scene.GoToLastLocation();
		}

		private void BackToDefault()
		{
			// Scale(1) keeps the current pivot, so zooming out shrinks around the same point used
			// for zooming in.
			scaler.Scale(1);
			currentState = State.Default;
			ShowElements();
		}

		private void HideElements()
		{
			TeamSlotView.zoomInView = true;
			frontButtons.SetActive(false);
			foreach(DisappearingUIElement e in elementsToHide)
			{
				e.Disappear();
			}
		}

		private void ShowElements()
		{
			TeamSlotView.zoomInView = false;
			frontButtons.SetActive(true);
			foreach(DisappearingUIElement e in elementsToHide)
			{
				e.Appear();
			}
		}

		private void PopulateViews()
		{
			foreach(TeamSlotView view in slotViews)
			{
				// The phase is parsed from the parent GameObject's name; a non-numeric name throws
				// a FormatException.
				view.phase = int.Parse(view.transform.parent.name);
				int currentPhase = Toolbox.tournament.GetCurrentPhase();

				// Phases below -1 are remapped by negating and subtracting 2, so -3 becomes 1 and
				// -6 becomes 4. Phase -1 stays as is, which leaves only phase-0 views filled.
				if(currentPhase < 0 && currentPhase < -1)
				{
					currentPhase *= -1;
					currentPhase -= 2;
				}

				if(view.phase <= currentPhase || view.phase == 0)
				{
					// Without tournament data this returns -1, and unless a TeamUI uses id -1, the
					// slot falls back to noTeamSprite with a score of 0.
					int teamId = Toolbox.tournament.GetTeamIdAtBracket(view.bracketId, view.phase);				
					TeamsInTournament.TeamUI tui = tit.GetTeamUI(teamId);
					if(tui == null)
					{
						view.Populate(tit.noTeamSprite, 0, teamId);
					}
					else if(view.phase == 0)
					{
						view.Populate(tui.beginIcon, Toolbox.tournament.GetPoints(view.phase, teamId), teamId);
					}
					else
					{
						view.Populate(tui.winIcon, Toolbox.tournament.GetPoints(view.phase, teamId), teamId);
					}
				}
			}
		}

		private void ActivatePulsating()
		{
			int teamId = Toolbox.game.playerData.teamId;
			// Team ids of 0 or below leave the pulsing components untouched.
			if(teamId > 0)
			{
				a.enabled = false;
				b.enabled = false;
				c.enabled = false;
				d.enabled = false;

				int slot = Toolbox.tournament.GetTeamSlot(teamId);
				// Slots 0-7, 8-15, 16-23 and 24-31 enable a, b, c and d respectively; any other
				// slot leaves all four off.
				if(slot > -1 && slot < 8)
				{
					a.enabled = true;
				}
				else if(slot > 7 && slot < 16)
				{
					b.enabled = true;
				}
				else if(slot > 15 && slot < 24)
				{
					c.enabled = true;
				}
				else if(slot > 23 && slot < 32)
				{
					d.enabled = true;
				}
			}
		}

		public void OpenBrackets()
		{
			main.Disappear(()=>
			{
				brackets.Appear();
				// Slot views are gathered only here, after the main panel has faded, so
				// PopulateViews relies on OpenBrackets having run.
				slotViews = GetComponentsInChildren<TeamSlotView>();
				PopulateViews();
				ActivatePulsating();
			});
		}

		public void OpenMain()
		{
			// Brackets fade out, then learn-more, then main appears. The tournament name and enter
			// button are refreshed each time.
			brackets.Disappear(()=>
			{
				learnMore.Disappear(()=>{
					main.Appear();

					tournamentNameText.text = Toolbox.tournament.GetTournamentName();
					tournamentNameText2.text = Toolbox.tournament.GetTournamentName();
					// Entry is disabled while the phase is -1, which is also what GetCurrentPhase
					// returns before data arrives.
					if(Toolbox.tournament.GetCurrentPhase() == -1)
					{
						enterButton.interactable = false;
					}
					else
					{
						enterButton.interactable = true;
					}
				});
			});

		}

		public void OpenLearnMore()
		{
			main.Disappear(()=>
			{
				learnMore.Appear();
			});
		}

		public enum State
		{
			Default,
			BotLeft,
			BotRight,
			TopLeft,
			TopRight,
			Center
		}
	}
}
