/*
 * Waits framesToWait frames through VCo.WaitForFrames after Switch is called, then sets each
 * listed object's active state to its stored flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Com.SelteTro.Loaded8s;

namespace Com.SelteTro.Loaded8s {
	
	public class Switcher : AdvancedBehaviour {

		[System.Serializable]
		public class SwitcherData {
			public GameObject gObj;
			public bool state;
		}

		public List<SwitcherData> objectsToLoad;

		//WAITS A SET AMOUNT OF FRAMES
		public int framesToWait;

		public void Switch () {
			StartCoroutine(VCo.WaitForFrames(framesToWait, delegate {
				foreach (SwitcherData entry in objectsToLoad) {
					entry.gObj.SetActive(entry.state);
				}
			}));
		}

		/// <summary>
		/// Hands the location to Toolbox.scene.GoToLocation with null as its second argument.
		/// </summary>
		public void EndScene (Location location) {
			Toolbox.scene.GoToLocation(location, null);
		}
	}

}
