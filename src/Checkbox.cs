/*
 * Flips a serialized flag on each pointer click and, in edit mode too, shows or hides the check
 * graphic in Update only when the flag differs from the last value applied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class Checkbox : MonoBehaviour, IPointerClickHandler {
	[SerializeField]bool check;
	[SerializeField]Image checkGraphic;
	public bool isChecked {
		get{
			return check;
		}
		set{
			check = value;
		}
	}
	public void OnPointerClick (PointerEventData eventData){
		check = !check;
	}
	
	void Awake (){
		// The opposite value makes the first Update apply the graphic state.
		knownCheck = !check;
	}

	bool knownCheck;
	void Update(){
		if(check != knownCheck){
			if(checkGraphic != null){
				checkGraphic.gameObject.SetActive(check);
			}
			knownCheck = check;
		}
	}
}
