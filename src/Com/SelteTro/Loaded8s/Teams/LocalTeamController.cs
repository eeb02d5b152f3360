/*
 * Acts as a scene-wide singleton that the team screens use for shared work: showing the team
 * canvas, switching between the top-members and league tabs, highlighting a league row and filling
 * the detail view with its member count, and looking up team sprites by name. Hiding and showing
 * the UI, and opening panels, are passed on to TeamLocation. Closing the canvas is refused until
 * the player has a team.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class LocalTeamController : MonoBehaviour
    {
        public DisappearingUIElement teamDeatailesFader;
        public DisappearingUIElement chooseTeamFader;
        public GameObject topMembersPanel;
        public GameObject leaguePanel;
        public Image topMembersTab;
        public Image leagueTab;
        public NewTeamItem selectedTeam;
        [SerializeField]private DisappearingUIElement teamCanvas;
        public List<Sprite> teamsSprites;
        private static LocalTeamController instance = null;

        public static LocalTeamController Instance { get { return instance; } }

        /// <summary>
        /// The first instance to wake becomes Instance. Any later instance destroys its own
        /// GameObject, so Instance stays the first one.
        /// </summary>
        void Awake()
        {
            if (instance != null)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
            else { instance = this; }
        }

        /// <summary>
        /// Hides both tabs and both panels before showing the canvas, leaving the caller to pick
        /// the visible panel. A loading overlay raised by TeamLocation is hidden once and its
        /// concealing flag is cleared.
        /// </summary>
        public void OpenView(List<TeamData.Team> teamsHolder, int playerTeamId)
        {
            ResetTabs();
            teamCanvas.Appear();
            if(TeamLocation.Instance.concealing)
            {
                Toolbox.loading.HideLoading(null);
                TeamLocation.Instance.concealing = false;
            }
        }

        private void ResetTabs()
        {
            topMembersPanel.SetActive(false);
            leaguePanel.SetActive(false);
            topMembersTab.enabled = false;
            leagueTab.enabled = false;
        }

        public void DisappearUI(bool dis)
        {
            if (dis)
                TeamLocation.Instance.DisappearUI();
            else
                TeamLocation.Instance.AppearUI();
        }

        /// <summary>
        /// A PlayerTeamId of 0 means the player has no team. In that case the canvas stays open and
        /// a message is shown with the "must-join" key as given.
        /// </summary>
        public void CloseTeamCanvas()
        {
            if(TeamLocation.Instance.PlayerTeamId != 0)
            {
                teamCanvas.Disappear();
                DisappearUI(false);
            }
            else
            {
                Toolbox.message.OK("must-join", null);
            }
        }

        /// <summary>
        /// Refills the panel every time the tab opens, using the player's own team data and points.
        /// </summary>
        public void TopTabClicked()
        {
            topMembersTab.enabled = true;
            topMembersPanel.SetActive(true);

            leagueTab.enabled = false;
            leaguePanel.SetActive(false);

            TeamLocation.Instance.informationView.PopulateInformation(TeamLocation.Instance.GetTeamData(TeamLocation.Instance.PlayerTeamId),
               TeamLocation.Instance.PlayerTeamPoints);
        }

        /// <summary>
        /// Highlights the player's team through the tItem row stored by
        /// InformationView.PopulateTeamItem, so that list must already be built.
        /// </summary>
        public void LeagueTabClicked()
        {
            topMembersTab.enabled = false;
            topMembersPanel.SetActive(false);

            leagueTab.enabled = true;
            leaguePanel.SetActive(true);
            
            TeamItemClicked(TeamLocation.Instance.GetTeamData(TeamLocation.Instance.PlayerTeamId).tItem);
        }

        /// <summary>
        /// Clears the previous highlight and then highlights the clicked row. selectedTeam is kept,
        /// and the details refreshed, only when the row's teamId resolves to team data.
        /// </summary>
        public void TeamItemClicked(NewTeamItem button)
        {
            if(selectedTeam != null)
            {
                selectedTeam.greenBack.gameObject.SetActive(false);
                selectedTeam = null;
            }

            button.greenBack.gameObject.SetActive(true);
            TeamData.Team team = TeamLocation.Instance.GetTeamData(button.teamId);
            if (team != null)
            {
                selectedTeam = button;
                TeamLocation.Instance.informationView.detailsView.Populate(team, "members", team.members.ToString());
            }
        }

        public void ChooseTeamClicked()
        {
            TeamLocation.Instance.OpenChoosingTeam();
        }

        public void TeamInfoClicked()
        {
            TeamLocation.Instance.OpenInformation();
        }

        /// <summary>
        /// Searches the sprites in order by name and returns the first match, or null when none
        /// matches.
        /// </summary>
        public Sprite GetSprite(string sprite)
        {
            foreach(Sprite s in teamsSprites)
            {
                if (s.name == sprite)
                    return s;
            }

            return null;
        }
    }
}
