/*
 * Base class for a login method. Authenticate blocks the shared LoginController UI unless it is
 * hidden, then runs the subclass's DoAuthentication. Continue saves through WriteToPersistentData
 * before handing over to LoginController.Continue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s{
	public abstract class LoginHandler : MonoBehaviour {

		public void Authenticate(){
			if (!LoginController.instance.hidden) {
				LoginController.instance.BlockUI ();
			}
			DoAuthentication ();
		}

		protected abstract void DoAuthentication ();
		protected abstract void WriteToPersistentData ();

		protected void Continue(){
			WriteToPersistentData ();
			LoginController.instance.Continue ();
		}

		protected void BlockUI(){
			LoginController.instance.BlockUI ();
		}

		protected void UnBlockUI(){
			LoginController.instance.UnBlockUI ();
		}
		public abstract PersistentData.LoginType HandlerType ();
	}
}
