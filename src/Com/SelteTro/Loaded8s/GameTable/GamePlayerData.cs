/*
 * Holds another player's table profile (name, level, team, yonis and avatar path), either from
 * explicit values or copied from the opponent fields of a NewGameData when a game begins.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class GamePlayerData
    {
        public string name;
        //player level
        public int level;
        public int team;
        //player yonies
        public int yonis;
        //path to image source
        public string avatar;

        public GamePlayerData(string n, int l, int t, int y, string a)
        {
            name = n;
            level = l;
            team = t;
            yonis = y;
            avatar = a;
        }

        public GamePlayerData(NewGameData data)
        {
            name = data.opponentDisplayName;
            level = data.opponentLvl;
            team = data.opponentTeamId;
            yonis = data.opponentYonis;
            avatar = data.opponentAvatar;
        }
    }
}
