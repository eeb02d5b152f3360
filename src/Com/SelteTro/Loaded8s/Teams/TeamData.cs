/*
 * Holds the team records used by the team screens. Team stores a team's id, icon, points, name,
 * member count and top members, plus the league row last built for it. Members stores one player's
 * name and icon, with exp and rank kept both as text and as parsed integers. Both types sort in
 * descending order, Team by points and Members by exp.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Teams
{
    public class TeamData : MonoBehaviour
    {
        public class Team : System.IComparable<Team>
        {
            public int id;
            public Sprite image;
            public long teamPoints;
            public string displayName;
            public List<Members> topMembers;
            public int rank;
            public long members;
            public NewTeamItem tItem;

            public Team(int teamId, Sprite icon, long points, string name, List<Members> top, long members)
            {
                id = teamId;
                image = icon;
                teamPoints = points;
                displayName = name;
                topMembers = top;
                this.members = members;
            }

            /// <summary>
            /// Negating the comparison puts the highest points first; a team with 500 points
            /// compares as -1 against one with 300.
            /// </summary>
            public int CompareTo(Team other)
            {
                return -1 * this.teamPoints.CompareTo(other.teamPoints);
            }
        }
        
        public class Members : System.IComparable<Members>
        {
            public string playerNmae;
            public string expContribution;
            public string playerRank;
            public Sprite playerIcon;
            public int exp;
            public int rank;

            /// <summary>
            /// exp and rank are parsed with Convert.ToInt32, so non-numeric text throws
            /// FormatException and a null string gives 0.
            /// </summary>
            public Members(string name, string exp, string rank, Sprite icon)
            {
                this.playerNmae = name;
                this.expContribution = exp;
                this.playerRank = rank;
                this.playerIcon = icon;

                this.exp = System.Convert.ToInt32(exp);
                this.rank = System.Convert.ToInt32(rank);
            }

            /// <summary>
            /// Returns -1 when this member has more exp, so a sorted list puts the largest
            /// contributor first. Equal exp returns 0.
            /// </summary>
            public int CompareTo(Members other)
            {
                if (other.exp < exp)
                    return -1;
                if (other.exp > exp)
                    return 1;
                return 0;
            }
        }
    }
}
