/*
 * Per-key, reference-counted Semaphore objects let a newer coroutine stop an older one that shares
 * the same key. Check, yielded by the newcomer, sets _kill each frame until the running holder
 * tests the semaphore as a bool, which reports true and clears _running; the newcomer then marks
 * itself running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Semaphore {
	public class SemaphoreReference{
		public Semaphore sem;
		public int references;
	}

	bool _kill, _running;
	static Dictionary<object, SemaphoreReference> semaphores = new Dictionary<object, SemaphoreReference>();

	public static Semaphore AquireSemaphore(object obj){
		if(semaphores.ContainsKey(obj)){
			SemaphoreReference reference = semaphores[obj];
			reference.references++;
			return reference.sem;
		} else {
			SemaphoreReference reference = new SemaphoreReference();
			reference.references = 1;
			reference.sem = new Semaphore();
			semaphores.Add(obj, reference);
			return reference.sem;
		}
	}

	/// <summary>
	/// Unknown keys are ignored; at zero the entry is dropped, so the next acquire gets a new
	/// Semaphore.
	/// </summary>
	public static void ReleaseSemaphore(object obj){
		if(semaphores.ContainsKey(obj)){
			SemaphoreReference reference = semaphores[obj];
			reference.references--;
			if(reference.references <= 0){
				semaphores.Remove(obj);
			}
		}
	}

	public static void ReleaseSemphore(Semaphore sem){
		
	}

	public static implicit operator bool(Semaphore me){
		if(me._kill){
			me._running = false;
			return true;
		}
		return false;
	}
	
	public void Reset(){
		_kill = false;
		_running = false;
	}

	public IEnumerator Check(){
		if(_running){
			while(_running){
				_kill = true;
				yield return null;
			}
		}
		_kill = false;
		_running = true;
	}

}
