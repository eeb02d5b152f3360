/*
 * Snapping horizontal selector over a ScrollRect. The active child nearest the parent's position
 * is the current selection, which is scaled up and announced through onSelectedChagned. Scrolling
 * reselects at once, and after half a second without dragging, Update eases this object toward
 * centering the selection. Changes to the children are batched into the next Update, and
 * interactable locks scrolling and the join button together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Com.SelteTro.Loaded8s.Teams;

[RequireComponent(typeof(ScrollRect))]
public class ScrollingSelector : AdvancedBehaviour, IBeginDragHandler, IEndDragHandler {
	[System.Serializable]
	public class ChangedEvent : UnityEvent<GameObject> {}

	private ScrollRect _scrollRect;
	[SerializeField]
	private RectTransform[] elems;
	[SerializeField]
	private RectTransform _currentlySelected;
	public ChangedEvent onSelectedChagned;
	public Button joinButton;
	public float scaleFactor = 1.5f;

	private RectTransform rTrans;
	private bool dragging, childrenChanged;
	private float currentTime;
	public int testVal;
	private bool _interactable = true;

	public ScrollRect scrollRect{
		get{
			if(_scrollRect == null){
				_scrollRect = GetComponent<ScrollRect>();
			}
			return _scrollRect;
		}
	}

	public RectTransform currentlySelected{
		get{
			return _currentlySelected;
		}
		set{
			// Only a real change animates and fires the event; the new value must not be null.
			if(_currentlySelected != value){
				if(_currentlySelected != null){
					StartCoroutine(_currentlySelected.AnimateScale(Vector3.one, 0.1f));
				}
				StartCoroutine(value.AnimateScale(new Vector3(scaleFactor, scaleFactor, 1f), 0.1f));
				onSelectedChagned.Invoke(value.gameObject);
			}
			_currentlySelected = value;
		}
	}

	public bool interactable{
		get{
			return _interactable;
		}
		set{
			Debug.Log("Interactable changed: " + value);
			_interactable = value;
			joinButton.interactable = value;
			scrollRect.enabled = value;
		}
	}

	private void Awake(){
		rTrans = transform as RectTransform;
	}

	void Start () {
		scrollRect.onValueChanged.AddListener(ScrollChanged);
	}

	void Update () {
		if(!dragging){
			// The idle timer is reset while dragging, so snapping begins 0.5 s after release.
			if(currentTime < 0.5f){
				currentTime += Time.deltaTime;
			} else {
				LerpToButton();
			}
		} else {
			currentTime = 0;
		}
		if(childrenChanged){
			childrenChanged = false;
			// Only active children count; the selection is set one frame later through
			// VCo.WaitForFrames.
			List<RectTransform> elemsList = new List<RectTransform>();
			for(int i = 0; i < transform.childCount; i++){
				if(transform.GetChild(i).gameObject.activeSelf){
					elemsList.Add(transform.GetChild(i) as RectTransform);
					Debug.Log("Added " + transform.GetChild(i).GetComponentInChildren<Image>().sprite);
				}
			}
			elems = elemsList.ToArray();
			StartCoroutine(VCo.WaitForFrames(1, () => {
				// With no active child there is nothing to select.
				if(elems.Length > 0){
					currentlySelected = GetClosest();
				}
			}));
		}
	}

	private void OnTransformChildrenChanged(){
		childrenChanged = true;
	}

	private void ScrollChanged(Vector2 pos){
		if(elems.Length == 0){
			return;
		}
		currentlySelected = GetClosest();
		// The join button is enabled only when the closest team view is not already selected.
		joinButton.interactable = !currentlySelected.GetComponent<NewTeamView>().selected;
	}

	/// <summary>
	/// Requires at least one element; on equal distances the earlier element stays.
	/// </summary>
	private RectTransform GetClosest(){
		
		RectTransform closest = elems[0];
		float current = Vector3.Distance(transform.parent.position, closest.position);
		for(int i = 1; i < elems.Length; i++){
			float compare = Vector3.Distance(transform.parent.position, elems[i].position);
			if(current > compare){
				current = compare;
				closest = elems[i];
			}
		}
		return closest;
	}

	private void LerpToButton(){
		if(currentlySelected != null){
			// The target x is half the width minus the selection's x, e.g. width 600 and x 500
			// give -200. Moving by a factor of deltaTime × 10 each frame eases in and slows near
			// the target.
			float val = Mathf.Lerp(rTrans.anchoredPosition.x, (rTrans.rect.width / 2f) - currentlySelected.anchoredPosition.x, Time.deltaTime * 10f);
			rTrans.anchoredPosition = new Vector2(val, rTrans.anchoredPosition.y);
		}
	}

	[ContextMenu("Test")]
	private void Test(){
		GetClosest();
	}

	public void OnBeginDrag(PointerEventData eventData){
		dragging = true;
	}

	public void OnEndDrag(PointerEventData eventData){
		dragging = false;
	}

	public void BeInteractable(){
		interactable = true;
	}

	public void BeNotInteractable(){
		interactable = false;
	}

}
