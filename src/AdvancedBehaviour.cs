using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Coroutines run on a shared holder and are stepped by a wrapper that reads yielded semaphore
/// requests. Requests without a hash share one semaphore per iterator method on each instance of
/// this behaviour.
/// </summary>
public class AdvancedBehaviour : MonoBehaviour{	
	Dictionary<int, Semaphore> semaphores;
	private static CoroutineHolder runner{
		get{
			return CoroutineHolder.holder;
		}
	}
	/// <summary>
	/// The routine runs on altRunner or the shared CoroutineHolder, not on this object, so
	/// disabling this behaviour does not stop it.
	/// </summary>
	public ICoroutine StartCoroutine(IEnumerator coroutine, MonoBehaviour altRunner = null) {
		CoroutineWrapper co = new CoroutineWrapper(coroutine);
		if (altRunner != null) {
			co.runner = altRunner;
		} else {
			co.runner = runner;
		}
		co.unityObject = co.runner.StartCoroutine(AdvancedCoroutine(co));
		return co;
	}
	/// <summary>
	/// Expects an ICoroutine returned by StartCoroutine above. Stopping this way runs no callbacks
	/// and frees the semaphore the routine holds.
	/// </summary>
	public void StopCoroutine (ICoroutine co){
		CoroutineWrapper coro = co as CoroutineWrapper;
		coro.runner.StopCoroutine(coro.unityObject);
		if(coro.semaphore != null && coro.semaphore.holder == coro){
			coro.semaphore.running = false;
		}
	}
	
	IEnumerator AdvancedCoroutine (CoroutineWrapper coObj){
		bool keepGoing = true;
		while (keepGoing) {
			try{
				// An exception counts as a kill: it is logged, the semaphore it holds is freed, and
				// OnKilled and Then run.
				keepGoing = coObj.routine.MoveNext();
			}catch(System.Exception e){
				UnityEngine.Debug.LogException (e);
				if(coObj.semaphore != null && coObj.semaphore.holder == coObj){
					coObj.semaphore.running = false;
				}
				coObj.Killed ();
				yield break;
			}
			// Current still holds the last value once the routine has ended; a request it made
			// last is not made again.
			if(keepGoing && coObj.routine.Current is BaseAquire){
				if(semaphores == null){
					semaphores = new Dictionary<int, Semaphore> ();
				}
				BaseAquire semaphoreRequest = coObj.routine.Current as BaseAquire;
				int hash;
				if(semaphoreRequest.hash == null){
					hash = coObj.GetHashCode();
				}else{
					hash = semaphoreRequest.hash.GetHashCode();
				}
				if(semaphores.ContainsKey(hash)){
					coObj.semaphore = semaphores[hash];
				}else{
					coObj.semaphore = new Semaphore();
					semaphores.Add(hash, coObj.semaphore);
				}
				
				long lastFrame = coObj.semaphore.frame;
				
				// Waits one frame. A holder whose frame counter has not moved may only be waiting
				// several frames or step after this routine; it is treated as dead, and the
				// semaphore freed, when its runner is destroyed or inactive, which stops its steps.
				if(coObj.semaphore.running){
					yield return null;
					//We check if the current semaphore is having updates - if not we reset it because the process crashed
					if(lastFrame == coObj.semaphore.frame && (coObj.semaphore.holder.runner == null || !coObj.semaphore.holder.runner.gameObject.activeInHierarchy)){
						coObj.semaphore.running = false;
					}
				}
				
				if(semaphoreRequest is AquireFirewallSemaphore){
					if(coObj.semaphore.running){
						coObj.Killed();
						yield break; //Even though we could wait until the other process is done - we dont want to (thats the point of a firewall)
					}
				}else if(semaphoreRequest is AquireDriveThroughSemaphore){
					// The holder sees kill at its next step, clears running and exits, and then
					// this routine takes over.
					while (coObj.semaphore.running) {
						coObj.semaphore.kill = true; //If a process wants to replace us we let it
						yield return null;
					}
				}
				
				coObj.semaphore.running = true;
				coObj.semaphore.kill = false;
				coObj.semaphore.holder = coObj;
			}
			
			//We need this independet of the code above to protect yielded semaphores
			if(coObj.semaphore != null){
				if(coObj.semaphore.kill){ // We want this coroutine to die
					coObj.semaphore.running = false;//Then we want the next one to start - even though we are not done yet.		
					coObj.Killed();
					yield break; //We want this coroutine to end. Finito. Bye bye, auf wiedersehen, au revoir, sayonara, finita la commedia, soddi.
				}
				coObj.semaphore.frame ++;//We increase the frame; because this is the heart beat we agreed upon
			}
			yield return coObj.routine.Current;
		}
		// Just to be sure we set the semaphore doneski - because the coroutine says it is done.
		if(coObj.semaphore != null){
			coObj.semaphore.running = false;
		}
		coObj.Finished();
	}
	
	class Semaphore{
		public bool kill = false;
		public bool running = false;
		public long frame;
		public CoroutineWrapper holder;
	}
	
	class CoroutineWrapper : ICoroutine{
		public Coroutine unityObject;
		public IEnumerator routine;
		public Semaphore semaphore;
		public System.Action doAfter;
		public System.Action whenFinished;
		public System.Action whenKilled;
		public MonoBehaviour runner;
		int hash;
		
		
		public CoroutineWrapper(IEnumerator r){
			routine = r;
			semaphore = null;
			hash = this.routine.GetType ().FullName.GetHashCode ();
		}
		
		/// <summary>
		/// Hashing the iterator's type name makes every call of the same iterator method share a
		/// semaphore key.
		/// </summary>
		public override int GetHashCode (){
			return hash;
		}
		
		
		#region ICoroutine implementation
		/// <summary>
		/// Each setter keeps one callback, and a later call replaces it. Then runs after either a
		/// finish or a kill.
		/// </summary>
		public void Then (System.Action callback){
			doAfter = callback;
		}
		public void OnFinished (System.Action callback){
			whenFinished = callback;
		}
		public void OnKilled (System.Action callback){
			whenKilled = callback;
		}
		public void Killed (){
			if (whenKilled != null) {
				try{
					whenKilled ();
				}catch(System.Exception e){
					UnityEngine.Debug.LogException (e);
				}
			}
			if (doAfter != null) {
				try{
					doAfter ();
				}catch(System.Exception e){
					UnityEngine.Debug.LogException (e);
				}
			}
		}
		public void Finished (){
			if (whenFinished != null) {
				try{
					whenFinished();
				}catch(System.Exception e){
					UnityEngine.Debug.LogException (e);
				}
			}
			if (doAfter != null) {
				try{
					doAfter ();
				}catch(System.Exception e){
					UnityEngine.Debug.LogException (e);
				}
			}
		}
		#endregion
	}
	
	public interface ICoroutine{
		void Then (System.Action callback);
		void OnFinished (System.Action callback);
		void OnKilled (System.Action callback);
	}
}
