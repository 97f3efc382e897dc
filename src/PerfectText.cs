/*
 * Shows a "perfect xN" label, where N is the player's perfect streak plus one. ShowRoutine stops
 * old tweens, makes the text fully opaque at zero scale, then scales it up to ScaleSize. When that
 * scale tween completes, OnScaleComplete starts a 0.75 s fade out.
 */
using UnityEngine;
using GarnoNo;

using TMPro;

public class PerfectText : RGMonoBehaviour
{
    TextMeshProUGUI _text;

    TextMeshProUGUI text
    {
        get
        {
            // Fetched on first use and then cached.
            return _text ?? (_text = GetComponent<TextMeshProUGUI>());
        }
    }

    public float ScaleSize = 1f;

	public void ShowRoutine ()
    {
        text.text = string.Format("perfect <size=80%>x<size=100%>{0}", RacingManager.Instance.PlayerCar.PerfectStreak+1);

        iTween.Stop(gameObject);
        transform.localScale = Vector3.zero;
        OnFadeUpdate(0f);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * ScaleSize, "time", .25f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OnScaleComplete"));
    }

    void OnScaleComplete()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .75f, "easetype", iTween.EaseType.easeInCirc, "onupdate", "OnFadeUpdate"));
    }

    void OnFadeUpdate(float val)
    {
        // Maps val 0..1 to alpha 1..0. For example, 0.25 gives 0.75, and the 0 passed by
        // ShowRoutine restores full opacity.
        float newVal = Mathf.InverseLerp(1, 0, val);
        text.color = text.color.ChangeAlpha(newVal);
    }
}
