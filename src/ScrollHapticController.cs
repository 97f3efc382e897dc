/*
 * Each time scroll content moves farther than the sensitivity from the last trigger point, this
 * plays a scroll sound and a selection haptic.
 */
using DG.Tweening;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;
using UnityEngine.UI;


public class ScrollHapticController : RGMonoBehaviour {
    [SerializeField]
    private ScrollRect scrollRect;
    
    private Vector2 lastHapticTriggeredPos;

    [SerializeField] private float sensitivity = 10f;

    private void Start() {
        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        // The reference starts at the origin, so the first pulse fires once content is more than
        // the sensitivity away from zero.
        this.lastHapticTriggeredPos = Vector2.zero;
    }

    void OnScrollValueChanged(Vector2 value) {
        // Measures the content's anchored position, not the normalized scroll value. With
        // sensitivity 10, a 12-unit move fires and becomes the new reference.
        if (Vector2.Distance(scrollRect.content.anchoredPosition, lastHapticTriggeredPos) > sensitivity) {
            SoundManager.PlaySound(AudioTypes.MenuScroll);
            RubyHapticManager.Haptic(HapticTypes.Selection, false);
            lastHapticTriggeredPos = scrollRect.content.anchoredPosition;
        }
    }
}
