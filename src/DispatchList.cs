/*
 * Collects actions pushed from any thread under a lock and hands them out in batches. Pop copies
 * all of them into the caller's buffer, clears the list, and returns 0 when the lock is not free
 * within 1 ms or the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;
	
public class DispatchList {
	List<Action> list;
	public DispatchList(){
		list = new List<Action> ();
	}
	public void Push(Action action){
		lock (list) {
			list.Add(action);
		}
	}
	public int Pop(ref Action[] buffer){
		bool taken = Monitor.TryEnter(list, 1);
		try{
			if(taken && list.Count > 0){
				// The buffer is replaced only when too small, so slots past the returned count can
				// hold old actions.
				if(buffer == null || buffer.Length < list.Count){
					buffer = new Action[list.Count];
				}
				int numberOfActions = 0;
				for (int i = 0; i < list.Count; i++) {
					buffer[i] = list[i];
					numberOfActions ++;
				}
				list.Clear ();
				return numberOfActions;
			}else{
				return 0;
			}
		}finally{
			if(taken){
				Monitor.Exit(list);
			}
		}
	}
}
