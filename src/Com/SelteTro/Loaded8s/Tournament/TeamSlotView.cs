/*
 * Shows one bracket slot's team icon and score. The score panel fades in or out whenever the
 * shared static zoomInView flag differs from what this slot last showed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Tournament
{
	public class TeamSlotView : MonoBehaviour 
	{
		public int bracketId;

		public Image icon;

		public Text scoreText;

		public DisappearingUIElement scoreUI;
		
		public int phase;

		private int teamId;

		/// <summary>
		/// Static, so a single assignment switches the score display of every slot.
		/// </summary>
		public static bool zoomInView = false;

		private bool showingScore;

		void Update()
		{
			if(showingScore != zoomInView)
			{
				if(zoomInView)
				{
					scoreUI.Appear();
				}
				else
				{
					scoreUI.Disappear();
				}
				showingScore = zoomInView;
			}
		}

		public void Populate(Sprite sprite, int score, int teamId)
		{
			icon.sprite = sprite;
			scoreText.text = score.ToString();
			this.teamId = teamId;
		}
	}
}
