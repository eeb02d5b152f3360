/*
 * Each fixed step reads the remaining time and phase from Toolbox.tournament and renders a "d
 * hh:mm:ss" countdown. When time has run out, it shows "Tournament Ended" for phase -6 and
 * otherwise "Refresh". A click in the refresh state requests new tournament data, and refreshing
 * blocks overlapping requests.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Com.SelteTro.Loaded8s.Tournament
{
	public class TournamentTimer : MonoBehaviour, IPointerClickHandler
	{
		public Text timerText;

		private int presentedTime;

		private bool refresh;

		private bool refreshing;

		private float checkTime;

		private bool initilized;

		// Use this for initialization
		void Start()
		{
			Toolbox.tournament.WaitForData(() =>
			{
                initilized = true;
                return;
            });
		}
		
		void FixedUpdate()
		{
			// GetTime returns -1 while no data has arrived, so the timer shows Refresh until the
			// first response.
			presentedTime = Mathf.FloorToInt(Toolbox.tournament.GetTime());
			int phase = Toolbox.tournament.GetCurrentPhase();
			if(presentedTime > 0)
			{
				refresh = false;

				int days, hours, minutes, seconds;
				string hoursText, minutesText, secondsText, daysText;
				
				// Example: 90061 s gives 1 day, leaving 3661; then 1 hour, leaving 61; then 1
				// minute and 1 second, shown as "1d 01:01:01".
				days = presentedTime / 86400;
				presentedTime -= days*86400;
				hours = presentedTime / 3600;
				presentedTime -= hours*3600;
				minutes = presentedTime / 60;
				presentedTime -= minutes*60;
				seconds = presentedTime;

				daysText = days.ToString();

				if(hours < 10)
				{
					hoursText = "0"+hours.ToString();
				}
				else
				{
					hoursText = hours.ToString();
				}
				
				if(minutes < 10)
				{
					minutesText = "0"+minutes.ToString();
				}
				else
				{
					minutesText = minutes.ToString();
				}
				
				if(seconds < 10)
				{
					secondsText = "0"+seconds.ToString();
				}
				else
				{
					secondsText = seconds.ToString();
				}

				string status = null;
				// Phases below -1 add a Maintenance line under the countdown.
				if(phase < -1) 
					status = "Maintenance";

				timerText.text = daysText+"d "+hoursText+":"+minutesText+":"+secondsText+ (status != null ? "\n"+status : string.Empty);
			}
			else
			{
				if(phase == -6)
				{
					timerText.text = "Tournament Ended";
				}
				else
				{
					refresh = true;
					timerText.text = "Refresh";
				}
			}
		}

		public void GotoTournament()
		{
			if(refresh)
			{
				Refresh();
			}
			else
			{
				Toolbox.tournament.GoToTournament();
			}
		}
		
		public void Refresh()
		{
			if(refresh && !refreshing)
			{
				refreshing = true;
				// UpdateTournamentData calls its callback on both success and error, so refreshing
				// is always cleared.
				Toolbox.tournament.UpdateTournamentData(()=>{refreshing = false;});
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Refresh();
		}
	}
}
