// Stand-in for UnityEngine.UI.BaseMeshEffect, VertexHelper and UIVertex: a vertex list that effects edit.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount => vertices.Count;

        public void AddVert(Vector3 position, Color32 color) => vertices.Add(new UIVertex { position = position, color = color });
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void SetUIVertex(UIVertex vertex, int i) => vertices[i] = vertex;

        public void CopyTo(List<UIVertex> list)
        {
            list.Clear();
            list.AddRange(vertices);
        }
    }

    /// <summary>
    /// Unlike Unity, enabling or disabling the effect does not make its graphic rebuild.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
