/*
 * Pulses the text alpha forever between its starting value and 0.3, ping-ponging every 2 s, and
 * applies each tweened color through OnColorUpdated.
 */
using UnityEngine;
using GarnoNo;
using TMPro;

public class TapToStart : RGMonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;
	
    void Start()
    {
        StartAnimation();
    }

    void StartAnimation()
    {
        var tweenInfo = iTween.Hash("from", text.color,
            "to", new Color(text.color.r, text.color.g, text.color.b, .3f),
            "time", 2f,
            "easetype", iTween.EaseType.easeInOutSine,
            "loopType", "pingPong",
            "onupdate", "OnColorUpdated");
        
        iTween.ValueTo(gameObject, tweenInfo);
    }

    void OnColorUpdated(Color color)
    {
        text.color = color;
    }
}
