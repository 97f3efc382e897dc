using TMPro;
using UnityEngine;
using System.Collections;
using GarnoNo;

/// <summary>
/// Number label for a road point. Setting Index also rewrites the displayed text, and LightText
/// makes the label fully opaque and pops it from 1.25x back to its earlier scale. The remaining
/// methods stop tweens, get or set the colour, and change the sorting layer.
/// </summary>
public class PointIndexText : RGMonoBehaviour
{
    [SerializeField]
    TextMeshPro text;

    public RoadObject Road;

    float initialAlpha;

    int index;

    public int Index
    {
        get
        {
            return index;
        }

        set
        {
            index = value;
            text.text = index.ToString();
        }
    }

    void Awake()
    {
        initialAlpha = text.color.a;
    }

    public void Reset()
    {
        iTween.Stop(gameObject);
    }

    public void SetColor(Color color)
    {
        text.color = color;
    }

    public Color GetColor()
    {
        return text.color;
    }

    public void LightText()
    {
        iTween.Stop(gameObject);
        text.color = text.color.ChangeAlpha(1f);
        // The scale is captured after the stop. If an earlier pop was cut off midway, the label
        // returns to that partly enlarged scale.
        Vector3 scale = transform.localScale;
        transform.localScale *= 1.25f;
        iTween.ScaleTo(gameObject, new Hashtable() { { "x", scale.x }, { "y", scale.y }, { "time", 0.25f }, { "easetype", iTween.EaseType.easeInSine } });
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        text.renderer.sortingLayerName = sortingLayer;
    }
}
