/*
 * Animates the element's x/y scale toward a target around a chosen pivot, keeping z unchanged.
 * Each public helper fixes a pivot (edge, corner, current or custom) and starts the same coroutine
 * with the shared snap rate.
 */
using System.Collections;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public class ScalingUIElement : AdvancedBehaviour
    {

	    public float snap = 2;

	    IEnumerator Scale(Vector2 pivot, float scale, float snap)
	    {
			yield return new AquireDriveThroughSemaphore();
		    RectTransform rect = transform as RectTransform;
		    // The pivot is set before scaling so the element grows or shrinks around that point.
		    rect.pivot = pivot;
		    Vector3 endScale = new Vector3(scale, scale, transform.localScale.z);
		    do
		    {
			    // Lerping by deltaTime*snap eases out exponentially; with snap 2 at 60 fps, each
			    // frame closes about 3.3% of the remaining gap.
			    transform.localScale = Vector3.Lerp(transform.localScale, endScale, Time.deltaTime*snap);
			    yield return null;
		    }while(endScale.Approximatly(transform.localScale, .001f) == false);
		    // The loop stops within a .001 tolerance, so the exact target is assigned at the end.
		    transform.localScale = endScale;
	    }

	    public void ScaleFromTop(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(.5f, 1f), scale, snap));
	    }
	    public void ScaleFromBottom(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(.5f, 0f), scale, snap));
	    }
	    public void ScaleFromRight(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(1f, .5f), scale, snap));
	    }
	    public void ScaleFromLeft(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(0f, .5f), scale, snap));
	    }
	    public void ScaleFromTopRight(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(1f, 1f), scale, snap));
	    }
	    public void ScaleFromTopLeft(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(0f, 1f), scale, snap));
	    }
	    public void ScaleFromBottomRight(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(1f, 0f), scale, snap));
	    }
	    public void ScaleFromBottomLeft(float scale)
	    {
		    StartCoroutine(Scale(new Vector2(0f, 0f), scale, snap));
	    }
	    public void Scale(float scale)
	    {
			RectTransform rect = transform as RectTransform;
			StartCoroutine(Scale(rect.pivot, scale, snap));
	    }

	    public void ScaleCustomPivot(float scale, Vector2 pivot)
	    {
		    StartCoroutine(Scale(pivot, scale, snap));
	    }
    }
}
