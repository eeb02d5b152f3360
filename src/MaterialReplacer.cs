/*
 * Editor context-menu tools that swap the toReplace material for replacement in the shared
 * materials of renderers. SimpleReplacer covers the renderers found by GetComponentsInChildren,
 * ReplaceAllChildren walks every child transform recursively and logs each name, and
 * SingleReplacer touches only this object.
 */
using UnityEngine;

public class MaterialReplacer : MonoBehaviour {

	public Material replacement;
	public Material toReplace;

	private void Replace(MeshRenderer mesh){
		// sharedMaterials returns a copy, so edits only take effect when the array is assigned
		// back, which happens only if some slot matched.
		Material[] mats = mesh.sharedMaterials;
		bool didReplace = false;
		for(int i = 0; i < mats.Length; i++){
			if(mats[i].MissingObjectEquals(toReplace)){
				mats[i] = replacement;
				didReplace = true;
			}
		}
		if(didReplace){
			mesh.sharedMaterials = mats;
		}
	}

	private void Replace(SkinnedMeshRenderer mesh){
		Material[] mats = mesh.sharedMaterials;
		bool didReplace = false;
		for(int i = 0; i < mats.Length; i++){
			if(mats[i].MissingObjectEquals(toReplace)){
				mats[i] = replacement;
				didReplace = true;
			}
		}
		if(didReplace){
			mesh.sharedMaterials = mats;
		}
	}

	private void ReplaceOnObject(GameObject obj){
		// A MeshRenderer takes precedence; the SkinnedMeshRenderer is checked only when there is
		// none.
		MeshRenderer mesh = obj.GetComponent<MeshRenderer>();
		if(mesh == null){
			SkinnedMeshRenderer smesh = obj.GetComponent<SkinnedMeshRenderer>();
			if(smesh != null){
				Replace(smesh);
			}
		} else {
			Replace(mesh);
		}
	}

	private void RecursiveMaterialReplacement(Transform current){
		Debug.Log(current.gameObject.name);
		ReplaceOnObject(current.gameObject);
		for(int i = 0; i < current.childCount; i++){
			RecursiveMaterialReplacement(current.GetChild(i));
		}
	}

	[ContextMenu("SimpleReplacer")]
	private void SimpleReplacer(){
		// By default this skips inactive objects, unlike the recursive walk.
		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
		SkinnedMeshRenderer[] sMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(MeshRenderer m in meshes){
			Replace(m);
		}
		foreach(SkinnedMeshRenderer sm in sMeshes){
			Replace(sm);
		}
	}

	[ContextMenu("ReplaceAllChildren")]
	private void ReplaceAllChildren(){
		RecursiveMaterialReplacement(transform);
	}


	[ContextMenu("SingleReplacer")]
	private void SingleReplacer(){
		ReplaceOnObject(gameObject);
	}

}
