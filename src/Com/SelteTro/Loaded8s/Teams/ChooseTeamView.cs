/*
 * Runs the team choosing screen. OpenView lets LocalTeamController reset the tabs and show the
 * team canvas, swaps the details panel for the chooser panel, rebuilds one NewTeamView per team
 * and hides the surrounding UI. Joining locks the ScrollingSelector and asks TeamLocation to join
 * the selected team. The result handlers show localized OK messages, and their callbacks either
 * load the top members or unlock the selector again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class ChooseTeamView : MonoBehaviour
    {
        public List<GameObject> createdObjectes;
        public Transform parent;
        public GameObject prototypeTeam;
        public ScrollingSelector teamSelector;
        public Text rankText;

        /// <summary>
        /// Shows the localized "rank" label and, on the next line, the rank that
        /// TeamGlobalController holds for the selected team's id.
        /// </summary>
        public void SelectedTeamChanged(GameObject teamItem)
        {
            NewTeamView team = teamItem.GetComponent<NewTeamView>();
            rankText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("rank")
                + "\n" + TeamGlobalController.Instance.GetTeamData(team.id).rank.ToString();
        }

        public void OpenView(List<TeamData.Team> allTeamsHolder, int playerTeamId)
        {
            LocalTeamController.Instance.OpenView(allTeamsHolder, playerTeamId);
            InteractableTeamSelector();
            LocalTeamController.Instance.teamDeatailesFader.Disappear();
            LocalTeamController.Instance.chooseTeamFader.Appear();
            Populate(allTeamsHolder, playerTeamId);
            LocalTeamController.Instance.DisappearUI(true);
        }

        /// <summary>
        /// Destroys every previously created team object before creating new ones, so repeated
        /// calls never stack duplicates. Only the team whose id equals playerTeamId is marked as
        /// selected.
        /// </summary>
        public void Populate(List<TeamData.Team> allTeamsHolder, int playerTeamId)
        {
            if(createdObjectes == null)
            {
                createdObjectes = new List<GameObject>();
            }
            while (createdObjectes.Count > 0)
            {
                Destroy(createdObjectes[0]);
                createdObjectes.RemoveAt(0);
            }

            foreach (TeamData.Team team in allTeamsHolder)
            {
                GameObject instance = Instantiate(prototypeTeam);
                // Passing false keeps the prototype's local layout values under the new parent.
                instance.transform.SetParent(parent, false);
                createdObjectes.Add(instance);
                NewTeamView view = instance.GetComponent<NewTeamView>();
                view.Populate(team, playerTeamId == team.id?true:false);
                instance.SetActive(true);
            }
        }

        /// <summary>
        /// The selector is disabled first so the selection cannot change while the join is pending.
        /// InteractableTeamSelector is passed as the callback that enables it again.
        /// </summary>
        public void JoinTeamButtonClicked()
        {
            NotInteractableTeamSelectorOff();
            TeamLocation.Instance.JoinTeam (teamSelector.currentlySelected.gameObject.GetComponent<NewTeamView>().id, InteractableTeamSelector);
        }

        public void InteractableTeamSelector()
        {
            teamSelector.BeInteractable();
        }

        public void NotInteractableTeamSelectorOff()
        {
            teamSelector.BeNotInteractable();
        }

        /// <summary>
        /// On success, closing the message calls GetTopMembers instead of re-enabling the selector.
        /// </summary>
        public void JoinTeamSucceeded(int teamId)
        {
            Toolbox.message.OK(SmartLocalization.LanguageManager.Instance.GetTextValue("join-team-succeed")+
                " "+ TeamGlobalController.Instance.GetTeamData(teamId).name, TeamLocation.Instance.GetTopMembers);
        }

        public void JoinTeamFailed(int teamId)
        {
            Toolbox.message.OK(SmartLocalization.LanguageManager.Instance.GetTextValue("join-team-failed") +
                " " + TeamGlobalController.Instance.GetTeamData(teamId).name, InteractableTeamSelector);
        }

        public void NotEnoughtYonis()
        {
            Toolbox.message.OK(SmartLocalization.LanguageManager.Instance.GetTextValue("out-of-jp"), InteractableTeamSelector);
        }
    }
}
