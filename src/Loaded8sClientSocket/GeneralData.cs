/*
 * Plain serializable data records. GeneralData holds a player and a room id, and CardData holds a
 * card name, a visibility flag and a pile index. CombinedData pairs one of each, PilesData holds a
 * player with an array of string lists, and InitData holds a room id, level, xp and pid.
 * GeneralData and CardData also have parameterless constructors that leave their fields at default
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.SelteTro.Loaded8s.GameTable;

namespace Loaded8sClientSocket
{
    [Serializable]
    public class GeneralData
    {
        public Player currentPlayer;
        public string roomid;
        /// <summary>
        /// If rd is left out, roomid is an empty string rather than null.
        /// </summary>
        public GeneralData(Player currentP, string rd = "")
        {
            this.roomid = rd;
            this.currentPlayer = currentP;
        }

        public GeneralData()
        { }
    }

    [Serializable]
    public class CardData
    {
        public string name;
        public bool isVisible;
        public int pile;

        /// <summary>
        /// If isVisi and pile are not given, the card is not visible and has pile 0.
        /// </summary>
        public CardData(string name, bool isVisi = false, int pile = 0)
        {
            this.name = name;
            this.isVisible = isVisi;
            this.pile = pile;
        }

        public CardData()
        {
            ;
        }
    }

    /// <summary>
    /// Clas that combines general and card data in one object
    /// </summary>
    [Serializable]
    public class CombinedData
    {
        public CardData cd;
        public GeneralData gd;

        public CombinedData(CardData cd, GeneralData gd)
        {
            this.cd = cd;
            this.gd = gd;
        }
    }

    [Serializable]
    public class PilesData
    {
        public Player player;
        public List<string>[] piles;

        public PilesData(Player player, List<string>[] piles)
        {
            this.player = player;
            this.piles = piles;
        }
    }

    [Serializable]
    public class InitData
    {
        public string roomId;
        public int lvl;
        public int xp;
        public string pid;

        /// <summary>
        /// The roomid and level parameters are stored in the fields roomId and lvl.
        /// </summary>
        public InitData(string roomid, int level, int xp, string pid)
        {
            this.roomId = roomid;
            this.lvl = level;
            this.xp = xp;
            this.pid = pid;
        }
    }
}
