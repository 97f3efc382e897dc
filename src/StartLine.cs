/*
 * Controls the start-line decoration. Start makes the text and flag transparent and collapses the
 * line to zero width. ShowElements fades them in and widens the line over 0.25 s. When the
 * player's car enters the trigger, the camera begins following and HideElements fades them out
 * over 1 s, shrinks the line over 0.5 s and grows the text rect five-fold over 1.2 s. The text
 * tween's completion then deactivates the object. Every tween ignores the time scale, so the
 * effects play even when game time is slowed or stopped.
 */
using UnityEngine;
using GarnoNo;
using TMPro;

public class StartLine : RGMonoBehaviour
{
    [SerializeField] SpriteRenderer line = null;
    [SerializeField] Camera2DFollow cameraFollow = null;

    [SerializeField] TextMeshPro text = null;
    [SerializeField] SpriteRenderer flag = null;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Car"))
        {
            // Assumes every collider tagged "Car" carries a Car component.
            var car = collision.GetComponent<Car>();
            if(car.IsPlayer){
                cameraFollow.StartFollowing();
                HideElements();
            }
        }
    }

    void Start(){    
        ColorUpdate(0);
        // Vector3.up gives scale (0, 1, 0), so the line starts with zero width until ShowElements
        // scales x to 1.
        line.gameObject.transform.localScale = Vector3.up;
    }

    void HideElements()
    {
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0f,
            "time", 1f,
            "easetype", iTween.EaseType.easeOutSine,
            "onUpdate", "ColorUpdate", 
            "onupdatetarget", gameObject,
            "ignoretimescale", true));

        iTween.ScaleTo(line.gameObject, iTween.Hash(
            "x", 0,
            "y", 1f,
            "time", .5f,
            "easetype", iTween.EaseType.easeOutSine,
            "ignoretimescale", true));

        // Five times the current size, so for example 200x50 grows to 1000x250.
        iTween.ValueTo(text.gameObject, iTween.Hash(
            "from", text.rectTransform.sizeDelta,
            "to",   text.rectTransform.sizeDelta * 5,
            "time", 1.2f,
            "easetype", iTween.EaseType.easeOutSine,
            "physics", true,
            "onupdate", "OnTextSizeUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnAnimationComplete",
            "oncompletetarget", gameObject,
            "ignoretimescale", true));
    }

    public void ShowElements(){
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", .25f,
            "easetype", iTween.EaseType.easeOutSine,
            "onUpdate", "ColorUpdate", 
            "onupdatetarget", gameObject,
            "ignoretimescale", true));

        iTween.ScaleTo(line.gameObject, iTween.Hash(
            "x", 1f,
            "y", 1f,
            "time", .25f,
            "easetype", iTween.EaseType.easeOutSine,
            "ignoretimescale", true));
    }

    void OnTextSizeUpdate(Vector2 newSize)
    {
        text.rectTransform.sizeDelta = newSize;
    }

    void OnAnimationComplete()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The tweened 0 to 1 value is passed to ChangeAlpha on both the text and flag colors.
    /// </summary>
    void ColorUpdate(float value){
        text.color = text.color.ChangeAlpha(value);
        flag.color = flag.color.ChangeAlpha(value);
    }
}
