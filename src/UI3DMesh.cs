/*
 * Draws any Mesh and its materials through the sibling CanvasRenderer so they appear as UI.
 * ResetData runs on enable and each time an inspector value changes, and ExecuteInEditMode makes
 * this happen in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasRenderer))]
[ExecuteInEditMode]
public class UI3DMesh:MonoBehaviour {
    public Mesh TheMesh;
    public List<Material> Materials;
    private void ResetData() {
        var canvasRenderer = GetComponent<CanvasRenderer>();
        canvasRenderer.SetMesh(TheMesh);
        
        // The material count is set before the loop, so every index from 0 to Count-1 passed to
        // SetMaterial is valid.
        canvasRenderer.materialCount = Materials.Count;
    
        for(int i = 0; i < Materials.Count; i++) {
            canvasRenderer.SetMaterial(Materials[i], i);   
        }
    }
    
    private void OnEnable() {
        ResetData();
    }
    
    private void OnValidate() {
        ResetData();
    }
}
