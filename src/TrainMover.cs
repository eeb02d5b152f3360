/*
 * Glides the object toward midPoint with SmoothDamp each frame. Once it is within 0.1 units,
 * reachedPoint and wait are set and movement stops.
 */
using UnityEngine;

public class TrainMover : MonoBehaviour 
{
	public Vector3 midPoint;
	
	public Vector3 endPoint;

	private Vector3 startPoint;

	public float waitTime;

	public float travelTime;

	public float smoothTime = 5.0f;

	private Vector3 velocity = Vector3.zero;

	private float startWaitTime;

	void Start()
	{
		startPoint = transform.position;
	}
	
	void Update()
	{
		if(reachedPoint == false)
		{
			// velocity is passed by ref so SmoothDamp keeps its momentum between frames;
			// smoothTime is roughly the time taken to reach the target.
			transform.position = Vector3.SmoothDamp(transform.position, midPoint, ref velocity, smoothTime);
		}
		
		if(Vector3.Distance(transform.position, midPoint) < 0.1f)
		{
			reachedPoint = true;
			wait = true;
		}
	}
	
	private bool reachedPoint;

	private bool wait;

	
}
