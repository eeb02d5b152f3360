/*
 * Moves the object back and forth between start and end without end, facing the way it travels.
 * The Forward and Backward coroutines each start the other when the object gets close to its
 * target. Each leg first snaps the object to its starting point.
 */
using System.Collections;
using UnityEngine;

public class LineMover : MonoBehaviour {
    
public Vector3 start;
public Vector3 end;

public float speed;

/// <summary>
/// SmoothDamp's running velocity, passed by ref and shared by both legs.
/// </summary>
public Vector3 velocity;

    void Start()
    {
        StartCoroutine(Forward());
    }

    IEnumerator Forward()
    {
        transform.position = start;
        Vector3 forward = end - start;
        transform.rotation = Quaternion.LookRotation(forward, Vector3.up);

        // The leg ends once VMath.Approximatly reports the position within the 1f tolerance of
        // end.
        while (!VMath.Approximatly(transform.position, end, 1f))
        {
            // Eases toward end with a 1-second smooth time, with speed as the maximum speed.
            transform.position = Vector3.SmoothDamp(transform.position, end,ref velocity, 1f, speed);


            yield return null;
        }
        StartCoroutine(Backward());
    }

    IEnumerator Backward()
    {
        transform.position = end;
        Vector3 forward = start - end;
        transform.rotation = Quaternion.LookRotation(forward, Vector3.up);

        while (!VMath.Approximatly(transform.position, start, 1f))
        {
            // The same easing as Forward, aimed at start.
            transform.position =Vector3.SmoothDamp(transform.position, start,ref velocity, 1f, speed);

            yield return null;
        }
        StartCoroutine(Forward());
    }
}
