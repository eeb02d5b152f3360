/*
 * Pans its own transform from mouse drags or one-finger touch drags, and zooms from the scroll
 * wheel or a two-finger pinch by changing offset. A loop started on enable runs after each frame.
 * It eases the camera toward the tripod position plus offset with Lerp or SmoothDamp, as
 * movementType selects, and sets inVicinity when the camera is within vicinityRadius of that
 * target. Update ignores all input while the pointer is over anything the EventSystem raycasts
 * hit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public class Tripod : MonoBehaviour
{
	public Camera camera;
	public Vector3 offset;
	public float snapSpeed = 2;
	public float speedMultiplier = 5;
	public float zoomParameter = 100;
	public float maxZoom;
	public float minZoom;
	public bool moveEnabled = true;

	public bool inVicinity = false;
	public float vicinityRadius = 1;

	public MovementType movementType;

	public Vector3 velocity = Vector3.zero;

	private Vector3 temp;
	private Vector3 lastMousePoint;
	private bool fingerUp;
	private bool click;
	private bool zoomInOut;
	private float lastTouchesDistance;
	private Coroutine following;

	public enum MovementType
	{
		LERP,
		SEMIFLAT
	}

	/// <summary>
	/// Holds one over the screen width and height, for touch positions; it stays zero until the
	/// Start callback runs.
	/// </summary>
	private Vector2 screenCoeficient;

	void Start ()
	{
		StartCoroutine (VCo.WaitForFrames (10, () => {
			float x = 1f / Screen.width;
			float y = 1f / Screen.height;
			screenCoeficient = new Vector2(x, y);
		}));
	}

	void OnEnable(){
		click = false;
		zoomInOut = false;
		lastMousePoint = camera.ScreenToViewportPoint(Input.mousePosition);
		// Camera following runs in this loop rather than in Update. Disabling the component does
		// not stop it, so the loop of an earlier enable is stopped first.
		if (following != null) {
			StopCoroutine (following);
		}
		following = StartCoroutine(EndOfFrame());
	}

	/// <summary>
	/// Example: horizontal forward (0,0,1) and point (10,0,50) put the tripod at (10, its height,
	/// -10).
	/// </summary>
	private void MoveToOverlook(Vector3 point){
		Vector3 currentXZForward = new Vector3 (this.transform.forward.x, 0, this.transform.forward.z).normalized;
		Vector3 target = (point - currentXZForward * 60);
		this.transform.position = new Vector3 (target.x, this.transform.position.y, target.z);
	}

	/// <summary>
	/// Returns false when there is no EventSystem.
	/// </summary>
	private bool IsPointerOverUIObject(){
		if (EventSystem.current == null)
			return false;
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	void Update ()
	{
		// Marks the press frame so a desktop drag starts at the current point instead of jumping
		// from where the last drag ended.
		bool newClick = false;
		if (Input.GetMouseButtonDown (0)) {
			click = true;
			newClick = true;
		} else if (Input.GetMouseButtonUp (0)) {
			click = false;
		}

		// The button state is updated before this return, so a release over UI still clears click.
		if (IsPointerOverUIObject ()) {
			return;
		}

		var newMousePoint = camera.ScreenToViewportPoint(Input.mousePosition);

		if(moveEnabled){
			
			if (Application.isMobilePlatform) {
				
				if (Input.touchCount >= 2)   //Zoom
				{
					// The first pinch frame only records the distance, and later frames zoom by
					// the change in it.
					if (zoomInOut == false) {
						lastTouchesDistance = (Input.GetTouch (0).position.mul (screenCoeficient) - Input.GetTouch (1).position.mul (screenCoeficient)).magnitude;  //posljednja udaljenost tocaka
						zoomInOut = true;
					} else {
						float newTouchesDistance = (Input.GetTouch (0).position.mul (screenCoeficient) - Input.GetTouch (1).position.mul (screenCoeficient)).magnitude;
						float deltaDist = newTouchesDistance - lastTouchesDistance;
						HandleZoom (deltaDist * 20);

						lastTouchesDistance = newTouchesDistance;
					}
				}else if (Input.touchCount == 1) {
					zoomInOut = false;
					if (click) {
						// The first one-finger frame after all touches lifted restarts the drag
						// without a jump.
						if (fingerUp) {
							fingerUp = false;
							HandleMove (newMousePoint, true);
							lastMousePoint = newMousePoint;
						} else {
							HandleMove (newMousePoint);
						}

					}
				} else if (Input.touchCount == 0) {
					fingerUp = true;
					// Both pinch fingers may lift in one frame: the next pinch starts afresh.
					zoomInOut = false;
				}

			} else {
				if (click) {
					if (newClick) {
						HandleMove (newMousePoint, true);
					} else {
						HandleMove (newMousePoint);
					}
				
				}
				HandleZoom (Input.GetAxis("Mouse ScrollWheel"));

			}


		}
	}

	/// <summary>
	/// A positive val is kept only if the new height stays above minZoom, and a negative one only
	/// if it stays below maxZoom. Example: forward y -0.5, zoomParameter 100, val 0.1 and offset y
	/// 50 give y 45.
	/// </summary>
	void HandleZoom(float val){
		Vector3 newOffset;
		newOffset = offset + camera.transform.forward * zoomParameter * val;

		if (val > 0)
		{
			if (newOffset.y > minZoom) {
				offset = newOffset;
			}
		}

		if (val < 0)
		{
			if (newOffset.y < maxZoom) {
				offset = newOffset;
			}
		}
	}

	void HandleMove(Vector3 newMousePoint, bool startNewMove = false){
		if (startNewMove) {
			lastMousePoint = newMousePoint;
		}

		// Example: a 0.03 viewport change gives 30, which passes the threshold. Smaller changes
		// leave lastMousePoint alone, so slow drags add up until they pass it.
		var delta = (newMousePoint - lastMousePoint)*1000;
		if (delta.magnitude > 20) {
			
			// Pans faster the higher the offset: at offset y 50 the speed is halved.
			var move = delta*speedMultiplier* (offset.y / 100) * Time.deltaTime;

			this.transform.position -= this.transform.forward * move.y + this.transform.right * move.x;

			lastMousePoint = newMousePoint;
		}
	}

	/// <summary>
	/// LERP closes a Time.deltaTime*snapSpeed share of the gap each frame. SEMIFLAT smooths over
	/// one second, with snapSpeed*100 as top speed, and velocity carries between frames.
	/// </summary>
	IEnumerator EndOfFrame(){
		while(true){
			yield return new WaitForEndOfFrame ();
			if (camera != null) {
				Vector3 target = this.transform.position + offset;

				if (movementType == MovementType.LERP) {
					camera.transform.position = Vector3.Lerp (camera.transform.position, target, Time.deltaTime * snapSpeed);
				} else if (movementType == MovementType.SEMIFLAT) {
					camera.transform.position = Vector3.SmoothDamp (camera.transform.position, target, ref velocity, 1f, snapSpeed * 100f);
				}
				if ((target - camera.transform.position).magnitude < vicinityRadius)
				{
					inVicinity = true;
				}else {
					inVicinity = false;
				}
			}
		}
	}

	/// <summary>
	/// Skips one frame, then adds up deltaTime until it reaches time before calling back.
	/// </summary>
	private IEnumerator WaitFor(float time, System.Action callback){
		yield return null;
		float current = 0;
		while (current < time) {
			current += Time.deltaTime;
			yield return null;
		}
		callback ();
	}
}
