// Stand-in for UnityEngine.UI.ScrollRect and LayoutRebuilder: normalized positions read and move the content inside the view; no layout.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // The content is pinned at the view's top-left: x runs from 0 to -hiddenWidth (0..1), y from hiddenHeight to 0 (0..1).
        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = HiddenSize().x;
                return hidden > 0f && content != null ? -content.anchoredPosition.x / hidden : 0f;
            }
            set
            {
                if (content == null)
                    return;
                MoveContent(new Vector2(-value * Mathf.Max(0f, HiddenSize().x), content.anchoredPosition.y));
            }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = HiddenSize().y;
                return hidden > 0f && content != null ? 1f - content.anchoredPosition.y / hidden : 0f;
            }
            set
            {
                if (content == null)
                    return;
                MoveContent(new Vector2(content.anchoredPosition.x, (1f - value) * Mathf.Max(0f, HiddenSize().y)));
            }
        }

        // Bounds are read live from the rects, so there is nothing to recompute.
        public virtual void Rebuild(CanvasUpdate executing) { }

        private Vector2 HiddenSize()
        {
            var view = transform as RectTransform;
            if (content == null || view == null)
                return Vector2.zero;
            return content.rect.size - view.rect.size;
        }

        private void MoveContent(Vector2 position)
        {
            if (position == content.anchoredPosition)
                return;
            content.anchoredPosition = position;
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }
    }

    public static class LayoutRebuilder
    {
        // No layout groups are run by the stand-in; sizes are whatever was set.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
