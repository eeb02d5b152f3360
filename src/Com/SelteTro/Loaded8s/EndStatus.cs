/*
 * Plays the win or lose result. SetStatus fires the panel's Animator trigger and spawns the
 * player's avatar model once into the panel on the UI layer. A second later it starts the model's
 * win or lose animation with sound, plus stars on a win.
 */
using UnityEngine;
using UnityEngine.UI;
using Com.SelteTro.Loaded8s.Characters;

namespace Com.SelteTro.Loaded8s{
	public class EndStatus : MonoBehaviour {

		public Transform avatarTransform;
		private Character myAvatar;
		public Image im;

		public Transform parent;
		public Transform prefabPosition;
		public AudioSource winSound;
		public AudioSource loseSound;
		public ParticleSystem starParticle;

		string win_anim = "Win_Game";
		string lose_anim = "Lose_Game_Loaded8s";

		public void SetStatus(bool isWin){
			Animator anim = GetComponent<Animator>();
			Debug.Log("Set Status isWin: "+isWin);
					
			anim.SetTrigger((isWin)?"Win":"Lose");
			
			im.preserveAspect = true;
			string avatarId = GameController.Instance.playerData.avatar;
			AvatarController.MyAvatar avatar = GameController.Instance.avatarController.GetAvatar(avatarId);
			// Unknown avatar ids fall back to a fixed default.
			if(avatar == null)
				avatar = GameController.Instance.avatarController.GetAvatar("a1f");

			// The model is built only on the first call, and later calls reuse it.
			if (myAvatar == null) {
				myAvatar = GameObject.Instantiate(avatar.prefab.gameObject).GetComponent<Character> ();
				myAvatar.GetComponent<UnityEngine.AI.NavMeshAgent> ().enabled = false;
				myAvatar.transform.parent = prefabPosition.parent;
				myAvatar.transform.position = prefabPosition.position;
				myAvatar.transform.rotation = prefabPosition.rotation;
				myAvatar.transform.localScale = prefabPosition.localScale;
				SetLayerRecursively (myAvatar.gameObject, LayerMask.NameToLayer ("UI"));
				myAvatar.RemoveBubble ();
			}
			// After the one-second wait, the avatar's own animator bools are set, separate from
			// the panel trigger.
			StartCoroutine (VCo.WaitFor (1f, () => {
				if(isWin){
					myAvatar.GetComponentInChildren<Animator>().SetBool(win_anim, true);
					starParticle.Play();
					winSound.Play();
				}else{
					myAvatar.GetComponentInChildren<Animator>().SetBool(lose_anim, true);
					loseSound.Play();
				}
			}));
		}

		private void PlayStars()
		{

		}

		/// <summary>
		/// Walks the whole child hierarchy depth-first, so every part of the model gets the layer.
		/// </summary>
		void SetLayerRecursively (GameObject obj, int newLayer)
		{
			if (null == obj)
			{
				return;
			}
			
			obj.layer = newLayer;
			
			foreach (Transform child in obj.transform)
			{
				if (null == child)
				{
					continue;
				}
				SetLayerRecursively (child.gameObject, newLayer);
			}
		}
	}
}
