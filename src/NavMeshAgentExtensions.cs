/*
 * Coroutines that drive a NavMeshAgent, each starting with a drive-through semaphore request.
 * GoToDestination walks to a point and runs its callback whether or not it had to move.
 * FollowTransform keeps chasing a transform until the kill flag returns true, calling arrived on
 * reaching it and inMotion once it pulls away.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.AI;

public static class NavMeshAgentExtensions{
	public static IEnumerator GoToDestination(this NavMeshAgent self, Vector3 destination, Action callback = null){
		yield return new AquireDriveThroughSemaphore();
		// If the agent is already within stopping distance, or SetDestination fails, it goes
		// straight to the callback.
		if(self.stoppingDistance < (self.transform.position - destination).magnitude){
			self.enabled = true;
			if(self.SetDestination(destination)) {
				while(self.pathPending){
					yield return null;
				}
				while(self.remainingDistance > self.stoppingDistance){
					yield return null;
				}
			}
		}
		if(callback != null){
			callback();
		}
	}
	public static IEnumerator FollowTransform(this NavMeshAgent self, Transform follow, FlagGet getKillFlag, Action inMotion = null, Action arrived = null){
		yield return new AquireDriveThroughSemaphore();
		while(!getKillFlag()){
			Vector3 movementPos = follow.position;									
			self.SetDestination(follow.position);
			while(self.pathPending){
				yield return null;
			}
			while(self.remainingDistance > self.stoppingDistance){
				yield return null;
				// The path is recomputed only when the target has moved more than 0.5 units since
				// the last destination.
				if(Vector3.Distance(movementPos, follow.position) > 0.5f){
					movementPos = follow.position;
					self.SetDestination(movementPos);
				}
			}
			// The distance at arrival is the reference: for example, 2 units at arrival means
			// waiting until the target is 3 away before inMotion runs.
			float stopDistance = (self.transform.position - follow.position).magnitude;
			if(Vector3.Distance(self.transform.position, follow.position) < stopDistance * 1.2f){
				if(arrived != null){
					arrived();
				}		
			}
			while(Vector3.Distance(self.transform.position, follow.position) < stopDistance * 1.5f){
				yield return null;
			}
			if(inMotion != null){
				inMotion();
			}
			yield return null;
		}
	}
	public static IEnumerator FollowTransform(this NavMeshAgent self, Transform follow, FlagGet getKillFlag, Action arrived = null){
		return FollowTransform(self, follow, getKillFlag, null, arrived);
	}
}
