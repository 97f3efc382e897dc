/*
 * Plays menu button sounds on pointer down and pointer up for the Selectable on the same object,
 * with a selection haptic on press only. Both are skipped when the control is not interactable or
 * the object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GarnoNo;
using GarnoNo.Haptic;

[RequireComponent(typeof(Selectable))]
public class ButtonPressSoundHandler : RGMonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    private Selectable _selectable;
    private Selectable selectable
    {
        get
        {
            return _selectable ?? (_selectable = GetComponent<Selectable>());
        }
    }

    /// <summary>
    /// Clear this to keep the press sound and haptic but silence the release sound.
    /// </summary>
    [SerializeField] private bool playPointerUpSound = true;

    #region IPointerDownHandler implementation

    public void OnPointerDown (PointerEventData eventData)
    {
        if(selectable.interactable == true && gameObject.activeInHierarchy) {
            RubyHapticManager.Haptic(HapticTypes.Selection, false);

            SoundManager.PlaySound(AudioTypes.MenuButtonDown);
        }
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp (PointerEventData eventData)
    {
        if(selectable.interactable == true && gameObject.activeInHierarchy && playPointerUpSound) {
            SoundManager.PlaySound(AudioTypes.MenuButtonUp);
        }
    }

    #endregion
}
