using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brightens text vertices in proportion to their local y, so higher vertices move toward white.
/// </summary>
public class TextBorderFade : BaseMeshEffect
{
    public override void ModifyMesh(VertexHelper vh)
    {
        List<UIVertex> vertices = new List<UIVertex>();

        vh.GetUIVertexStream(vertices);

        for (int i = 0; i < vertices.Count; i++)
        {
            var temp = vertices[i];
            // Color addition is unclamped here; negative y darkens, and large y pushes channels
            // above 1.
            temp.color = vertices[i].color + Color.white * vertices[i].position.y;
            vertices[i] = temp;
        }
        // The stream holds each triangle's own vertices, more than the mesh's shared ones, so it
        // replaces the mesh as a whole.
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertices);

    }
}
