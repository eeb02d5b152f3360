using UnityEngine;
using UnityEngine.UI;
using Com.SelteTro.Loaded8s.Store;

namespace Com.SelteTro.Loaded8s.Store{
	public class OpenStoreButton : MonoBehaviour {
		public void OpenStore()
		{
			Toolbox.store.OpenGlobal ();
		}
	}
}
