/*
 * Base message data that carries the current player; NewGameData extends it.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable {
	public class WhichPlayerData {
		
		//Current player
		public Player currentPlayer;
		
	}
	
}
