/*
 * Runs the team information screen, which has a top-members list and a league list. OpenView shows
 * the details panel, hides the chooser and triggers TopTabClicked, which calls
 * PopulateInformation. That method fills the detail view with the player's team points and then
 * rebuilds both lists from scratch. Each row gets a 1-based position, a medal for the first three
 * and a background sprite chosen by position, all looked up by name through
 * LocalTeamController.GetSprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class InformationView : MonoBehaviour
    {
        public GameObject prototypeLeague;
        public Transform leagueParent;
        public GameObject prototypeTop;
        public Transform topParent;
        /// <summary>
        /// Top-member rows currently shown; they are destroyed and refilled on each
        /// PopulateInformation.
        /// </summary>
        public List<GameObject> createdObjectes;
        /// <summary>
        /// League rows currently shown, tracked separately so each list can be cleared on its own.
        /// </summary>
        public List<GameObject> createdTeams;
        public NewTeamDetailedView detailsView;

        public void OpenView(List<TeamData.Team> allTeamsHolder, int playerTeamId)
        {
            LocalTeamController.Instance.OpenView(allTeamsHolder, playerTeamId);

            LocalTeamController.Instance.teamDeatailesFader.Appear();
            LocalTeamController.Instance.chooseTeamFader.Disappear();
            LocalTeamController.Instance.TopTabClicked();
            LocalTeamController.Instance.DisappearUI(false);

        }
        
        public void PopulateInformation(TeamData.Team team, long playerTeamPoints)
        {
            detailsView.Populate(team, "my-team-points", playerTeamPoints.ToString());
                PopulateTopItem(team);
                PopulateTeamItem();
        }

        /// <summary>
        /// Shows at most the first 100 members of topMembers, in list order, and passes over the
        /// rest. A null list leaves the panel empty after it is cleared.
        /// </summary>
        private void PopulateTopItem(TeamData.Team team)
        {
            DestroyObjects(createdObjectes);
            int index = 0;

            if(team.topMembers != null)
            {
                foreach (var topMem in team.topMembers)
                {
                    if(index < 100)
                    {
                        index++;
                        GameObject instance = Instantiate(prototypeTop);
                        instance.transform.SetParent(topParent, false);
                        NewTopItem topItem = instance.GetComponent<NewTopItem>();
                        Sprite medalSprite = GetMedal(index);
                        Sprite back = GetBackground(index, "members");
                        topItem.Populate(topMem, index, back, medalSprite);
                        instance.SetActive(true);
                        createdObjectes.Add(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the medal sprite for positions 1 to 3 and null for any other position; the row
        /// views treat null as a signal to hide the medal.
        /// </summary>
        private Sprite GetMedal(int index)
        {
            switch (index)
            {
                case 1:
                    return LocalTeamController.Instance.GetSprite("Medal1");
                case 2:
                    return LocalTeamController.Instance.GetSprite("Medal2");
                case 3:
                    return LocalTeamController.Instance.GetSprite("Medal3");
            }
            return null;
        }

        /// <summary>
        /// Positions 1 to 3 get yellow, silver and bronze. Positions 4 to 10 get green in the
        /// "members" list and blue otherwise, and anything past 10 gets blue. For example, position
        /// 5 is green for members and blue for teams.
        /// </summary>
        private Sprite GetBackground(int index, string type)
        {
            switch (index)
            {
                case 1:
                    return LocalTeamController.Instance.GetSprite("yellow");
                case 2:
                    return LocalTeamController.Instance.GetSprite("silver");
                case 3:
                    return LocalTeamController.Instance.GetSprite("bronze");
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    if (type == "members")
                        return LocalTeamController.Instance.GetSprite("green");
                    else
                        return LocalTeamController.Instance.GetSprite("blue");
            }
            return LocalTeamController.Instance.GetSprite("blue");
        }

        /// <summary>
        /// Lists every team in TeamLocation.allTeamsHolder in its current order, numbering from 1.
        /// </summary>
        private void PopulateTeamItem()
        {
            DestroyObjects(createdTeams);
            int index = 0;

            foreach(var team in TeamLocation.Instance.allTeamsHolder)
            {
                index++;
                GameObject instance = Instantiate(prototypeLeague);
                instance.transform.SetParent(leagueParent, false);
                NewTeamItem teamItem = instance.GetComponent<NewTeamItem>();
                Sprite medalSprite = GetMedal(index);
                Sprite back = GetBackground(index, "teams");
                teamItem.Populate(team, index, back, medalSprite);
                // Stores the row on the team so LeagueTabClicked can later highlight the player's
                // own team.
                team.tItem = teamItem;
                instance.SetActive(true);
                createdTeams.Add(instance);
            }
        }

        /// <summary>
        /// Destroys objects from the front until the list is empty; the list must not be null.
        /// </summary>
        private void DestroyObjects(List<GameObject> list)
        {
            while (list.Count > 0)
            {
                GameObject.Destroy(list[0]);
                list.RemoveAt(0);
            }
        }
    }
}
