using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// The teams by id: their names and icons from the scene, and the rank and points last read
    /// from the server's team list. Team id 0 means no team.
    /// </summary>
    public class TeamGlobalController : MonoBehaviour
    {
        [System.Serializable]
        public class TeamInfo
        {
            public int id;
            public string name = string.Empty;
            public Sprite sprite;

            [System.NonSerialized]
            public int rank;
            [System.NonSerialized]
            public long points;
        }

        public static TeamGlobalController Instance { get; private set; }

        public List<TeamInfo> teams = new List<TeamInfo>();

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
        }

        private void Start()
        {
            if (Instance == this) Toolbox.game.DoOnGameReset(() => { Instance = null; });
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Null for no team (0) and for a team without an icon.
        /// </summary>
        public Sprite GetTeamSprite(int teamId)
        {
            if (teamId == 0)
            {
                return null;
            }
            return GetTeamData(teamId).sprite;
        }

        /// <summary>
        /// Never null: a team not listed yet is added with an empty name, so the rank and points
        /// set on it are kept.
        /// </summary>
        public TeamInfo GetTeamData(int teamId)
        {
            foreach (TeamInfo team in teams)
            {
                if (team.id == teamId)
                {
                    return team;
                }
            }

            TeamInfo added = new TeamInfo();
            added.id = teamId;
            teams.Add(added);
            return added;
        }
    }
}
