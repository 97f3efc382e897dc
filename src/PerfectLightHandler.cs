/*
 * Light tweens the image colour to yellow and Dim tweens it back to the colour captured in Start.
 * Each tween starts from the current colour, lasts 0.5 s and applies its values through
 * OnColorUpdate.
 */
using UnityEngine;
using GarnoNo;

public class PerfectLightHandler : RGMonoBehaviour
{
    Color initialColor;

    private void Start()
    {
        initialColor = image.color;
    }

    public void Light()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", image.color, "to", Color.yellow, "time", .5f, "easetype", iTween.EaseType.easeOutCirc, "onupdate", "OnColorUpdate"));
    }

    public void Dim()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", image.color, "to", initialColor, "time", .5f, "easetype", iTween.EaseType.easeOutCirc, "onupdate", "OnColorUpdate"));
    }

    void OnColorUpdate(Color col)
    {
        image.color = col;
    }
}
