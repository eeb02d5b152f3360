/*
 * A coroutine turns a transform to face a direction. It keeps one shared flag object per
 * transform, so a new call cancels the run already in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public static class TransformExtensions 
{
	public class Semaphore
	{
		public  bool kill;
		public bool running;
	}

	private static Dictionary<Transform, Semaphore> semaphores;

	public static IEnumerator AnimateRotation(this Transform self, Vector3 dir, float speed, Action callback = null)
	{
		if (semaphores == null) semaphores = new Dictionary<Transform, Semaphore>();

		Semaphore sem;

		if (semaphores.ContainsKey (self)) {
			sem = semaphores [self];
		} else {
			sem = new Semaphore ();
			semaphores.Add (self, sem);
		} 

		// The new call sets kill and waits frame by frame until the old run sees it. The old run
		// then clears both flags and stops.
		while (sem.running) {
			sem.kill = true;
			yield return null;
		}
		sem.running = true;
		sem.kill = false;

		while (Vector3.Angle (self.forward, dir) > 1f) {
	
			self.rotation = Quaternion.Slerp (self.rotation, Quaternion.LookRotation (dir, Vector3.up), Time.deltaTime * speed);
			yield return null;
			if (sem.kill) 
			{
				sem.kill = false;
				sem.running = false;
				yield break;
			}
		}


		// The rotation snaps exactly once it is within one degree. A cancelled run never invokes
		// its callback.
		self.rotation = Quaternion.LookRotation (dir, Vector3.up);
		sem.running = false;

		if (callback != null) callback ();
	}

   
}
