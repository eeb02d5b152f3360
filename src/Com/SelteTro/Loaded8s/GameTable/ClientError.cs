/*
 * Wraps a message string in an object; the constructor stores it unchanged.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s.GameTable {
	public class ClientError {

		public string origMsg;
		
		public ClientError(string msg) {
			origMsg = msg;
		}

	}
	
}
