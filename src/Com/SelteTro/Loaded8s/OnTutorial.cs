/*
 * Fires a UnityEvent once at Start when the tutorial stage chosen by type is active in the player
 * data.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Com.SelteTro.Loaded8s{
	public class OnTutorial : MonoBehaviour {
		public enum Type {MAIN, GAME, CITY, APARTMENT, SHOP, CASINO}

		[System.Serializable]
		public class OnTutorialEvent : UnityEvent{}

		public Type type;
		public OnTutorialEvent onTutorial;

		void Start () {
			// MAIN fires while the main tutorial flag is set. Every other type fires only when
			// that flag is cleared and its own subTutorial flag is set, e.g. CITY with tutorial
			// false and subTutorial.city true. Later changes to the flags are not seen.
			switch(type){
				case Type.MAIN:
					if(GameController.Instance.playerData.tutorial){
						onTutorial.Invoke();
					}
				break;
				case Type.GAME:
					if(!GameController.Instance.playerData.tutorial && GameController.Instance.playerData.subTutorial.game){
						onTutorial.Invoke();
					}
					break;
				case Type.CITY:
					if(!GameController.Instance.playerData.tutorial && GameController.Instance.playerData.subTutorial.city){
						onTutorial.Invoke();
					}
					break;
				case Type.CASINO:
					if(!GameController.Instance.playerData.tutorial && GameController.Instance.playerData.subTutorial.casino){
						onTutorial.Invoke();
					}
					break;
				case Type.APARTMENT:
					if(!GameController.Instance.playerData.tutorial && GameController.Instance.playerData.subTutorial.apartment){
						onTutorial.Invoke();
					}
					break;
				case Type.SHOP:
					if(!GameController.Instance.playerData.tutorial && GameController.Instance.playerData.subTutorial.shop){
						onTutorial.Invoke();
					}
					break;
			}
		}

	}
}
