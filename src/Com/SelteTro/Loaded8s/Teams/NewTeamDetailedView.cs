/*
 * Fills the shared team detail panel with a team's icon, rank and points, plus one extra labelled
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class NewTeamDetailedView : MonoBehaviour
    {
        public Image teamIcon;
        public Text teamRank;
        public Text teamPoints;
        public Text LastAttribute;
        public Text LastAttributeVal;

        /// <summary>
        /// The label is a localization key such as "my-team-points" or "members", resolved through
        /// LanguageManager. The value string is shown as given.
        /// </summary>
        public void Populate(TeamData.Team team, string lastAttributeToShow, string lastAttributeVal)
        {
            teamIcon.sprite = team.image;
            teamRank.text = team.rank.ToString();
            teamPoints.text = team.teamPoints.ToString();
            LastAttribute.text = LastAttribute.text = SmartLocalization.LanguageManager.Instance.GetTextValue(lastAttributeToShow);
            LastAttributeVal.text = lastAttributeVal;
        }
    }
}
