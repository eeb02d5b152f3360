/*
 * Draws one row of the top-members list with a member's icon, name, experience text, position and
 * background.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class NewTopItem : MonoBehaviour
    {
        public Image topIcon;
        public Text index;
        public Text topName;
        public Text topXp;
        public Image background;
        public Image medal;

        /// <summary>
        /// The experience is shown as the raw expContribution string. The medal takes the given
        /// sprite and is visible only when that sprite is not null, so positions past 3 hide it.
        /// </summary>
        public void Populate(TeamData.Members member, int index, Sprite back, Sprite medalIcon = null)
        {
            topIcon.sprite = member.playerIcon;
            this.index.text = "#" + index.ToString();
            topName.text = member.playerNmae;
            topXp.text = member.expContribution;
            background.sprite = back;

            if (medalIcon != null)
            {
                this.medal.sprite = medalIcon;
                this.medal.gameObject.SetActive(true);
            }
            else
            {
                this.medal.sprite = medalIcon;
                this.medal.gameObject.SetActive(false);
            }
        }
    }
}
