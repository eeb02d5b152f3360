/*
 * Holds the id, icon and selected flag of one entry in the team choosing list, and logs each fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class NewTeamView : MonoBehaviour
    {
        public Image icon;
        public int id;
        public bool selected;

        public void Populate(TeamData.Team team, bool select)
        {
            Debug.Log("Populate team: " + team.id);
            id = team.id;
            icon.sprite = team.image;
            this.selected = select;
        }
    }
}
