/*
 * Returns one shared holder: the cached one, else one found in the scene, else a new object kept
 * across scene loads; a destroyed holder compares equal to null and is replaced.
 */
using UnityEngine;

public class CoroutineHolder : MonoBehaviour{
	static CoroutineHolder _holder;
	public static CoroutineHolder holder {
		get{
			if(_holder == null) {
				_holder = UnityEngine.Object.FindObjectOfType<CoroutineHolder>();
				if(_holder == null){
					GameObject obj = new GameObject("Coroutine Holder");
					_holder = obj.AddComponent<CoroutineHolder>();
					UnityEngine.Object.DontDestroyOnLoad(obj);
				}
			}
			return _holder;
		}
	}
}
