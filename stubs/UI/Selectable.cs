// Stand-in for UnityEngine.UI.Selectable, Button and InputField: interactable state, selection, and clicks sent in by the host.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private static Selectable selected;

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        // Interactable unless switched off here or by a CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            // Unlike Unity, the walk does not stop at a CanvasGroup that ignores parent groups.
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unity routes selection through the current EventSystem; this stub keeps one static
        /// selection and calls the handlers itself.
        /// </summary>
        public virtual void Select()
        {
            if (selected == this)
                return;
            Selectable previous = selected;
            selected = this;
            if (previous != null)
                previous.OnDeselect(new BaseEventData(EventSystem.current));
            OnSelect(new BaseEventData(EventSystem.current));
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        // A left click on an active, interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null event counts as a left click here, where Unity would throw.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private string m_Text = string.Empty;

        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
}
