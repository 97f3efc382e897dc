// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, canvas and a quad mesh the mesh effects can modify; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [System.NonSerialized] private readonly List<UIVertex> vertices = new List<UIVertex>();

        /// <summary>
        /// Unlike Unity, setting color only stores it and does not mark the vertices dirty.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public Canvas canvas => gameObject.GetComponentInParent<Canvas>();
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Builds the quad and runs every enabled mesh effect at once, where Unity only queues a
        /// rebuild for the canvas update.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect();
            var vh = new VertexHelper();
            vh.AddVert(new Vector3(r.x, r.y, 0f), color);
            vh.AddVert(new Vector3(r.x, r.y + r.height, 0f), color);
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height, 0f), color);
            vh.AddVert(new Vector3(r.x + r.width, r.y, 0f), color);
            foreach (var effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.enabled)
                    effect.ModifyMesh(vh);
            }
            vh.CopyTo(vertices);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
