/*
 * Draws one row of the league list with a team's name, points, icon and 1-based position, and
 * clears the highlight each time the row is filled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class NewTeamItem : MonoBehaviour
    {
        public Text teamName;
        public Text teamExp;
        public Image teamIcon;
        public Text teamIndex;
        public Image background;
        public Image medal;
        public Image greenBack;
        public int teamId;

        /// <summary>
        /// Stores teamId so a click can be traced back to the team data. Position 3 shows as "#3".
        /// The medal appears only when a sprite is passed and stays hidden for null.
        /// </summary>
        public void Populate(TeamData.Team team, int index, Sprite back, Sprite medalIcon = null)
        {
            teamId = team.id;
            teamName.text = team.displayName;
            teamExp.text = team.teamPoints.ToString();
            teamIcon.sprite = team.image;
            teamIndex.text = "#" + index.ToString();
            greenBack.gameObject.SetActive(false);
            background.sprite = back;
            if (medalIcon != null)
            {
                medal.gameObject.SetActive(true);
                medal.sprite = medalIcon;
            }
            else
            {
                medal.gameObject.SetActive(false);
            }
        }
    }
}
