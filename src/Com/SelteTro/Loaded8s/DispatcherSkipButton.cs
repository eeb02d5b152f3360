/*
 * On each left mouse release, projects the click onto the canvas plane and converts it into the
 * canvas transform's local space. If the point falls inside this element's rect, it skips the
 * fly-by: it reports the city tutorial end when that flag is set, then returns to the last
 * location.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
	public class DispatcherSkipButton : MonoBehaviour 
	{

		public GameObject dispatcher;
		
		RectTransform rTrans;

		public Rect check;

		public Vector3 check2;

		Canvas myCanvas;
		
		// Use this for initialization
		void Start () 
		{
			rTrans = transform as RectTransform;
			myCanvas = GetComponentInParent<Canvas>();
		}
		
		// Update is called once per frame
		void Update () 
		{

			if(Input.GetMouseButtonUp(0))
			{
				// Canvases without a world camera are ignored, since the click cannot be
				// projected.
				if(myCanvas.worldCamera == null)
				{
					return;
				}
				check = rTrans.rect;
				// The rect is relative to the pivot, so it is shifted by the element's local
				// position before being compared with the canvas-local click point.
				check.y += rTrans.localPosition.y;
				check.x += rTrans.localPosition.x;

				//put the z axis of the click on the canvas plane
				Vector3 mouse = Input.mousePosition;
				mouse.z = myCanvas.planeDistance;
				check2 = myCanvas.worldCamera.ScreenToWorldPoint(mouse);
				check2 = myCanvas.transform.InverseTransformPoint(check2);
				if(check.Contains(check2))
				{
					SkipFlyBy();
				}
			}
		}

		public void SkipFlyBy()
		{
			if(GameController.Instance.playerData.subTutorial.city)
				GameController.Instance.networkController.InformTutorialEnd("city");
			Toolbox.scene.GoToLastLocation(true);
		}
	}
}
