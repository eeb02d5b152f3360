/*
 * Swaps materials across an object tree from the editor context menu. Every MeshRenderer below
 * this object has each shared material replaced by the entry in materials with the same name, and
 * any material without a match is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwitcher : MonoBehaviour
{
    public Material[] materials;
    
    [ContextMenu("SwitchEm")]
    void SwitchEm()
    {
        RecursiveSwitch(transform);
    }
    
    
    /// <summary>
    /// Only children are visited, depth-first, so a MeshRenderer on this object itself is left
    /// unchanged.
    /// </summary>
    void RecursiveSwitch(Transform current)
    {
        for(int i = 0; i < current.childCount; i++)
        {
            Transform child=  current.GetChild(i);
            
            
            MeshRenderer mr = child.gameObject.GetComponent<MeshRenderer>();
            
            if(mr != null)
            {
                List<Material> newMaterials = new List<Material>();
                
                for(int m = 0; m < mr.sharedMaterials.Length; m++)
                {
                    bool found = false;
                    
                    // If materials holds duplicate names, the first match wins, and each renderer
                    // keeps its slot count and order.
                    for(int k = 0; k < materials.Length; k++)
                    {
                        if(materials[k].name == mr.sharedMaterials[m].name)
                        {
                            newMaterials.Add(materials[k]);
                            found = true;
                            break;
                        }
                    }
                    
                    if(!found)
                    {
                        newMaterials.Add(mr.sharedMaterials[m]);    
                    }
                }
                
                // Assigning sharedMaterials changes the renderer's shared assets directly instead
                // of making per-instance copies.
                mr.sharedMaterials = newMaterials.ToArray();
                
            }
            
            RecursiveSwitch(child);
        }
    }
}
