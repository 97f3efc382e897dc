/*
 * Animates a logo: on Start it bobs 0.2 units below its position and back in a three-second
 * ping-pong loop, and HideText fades the sprite image to zero alpha in 0.2 seconds.
 */
using GarnoNo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Logo : RGMonoBehaviour
{
    public Image sprite;

	// Use this for initialization
	void Start () {
        var hash = new Hashtable()
        {
            {"y", this.transform.position.y-.2f} ,
            {"time", 3f},
            {"looptype", "pingPong"},
            {"easetype", iTween.EaseType.easeInOutQuad}
    };
        iTween.MoveTo(this.gameObject, hash);
    }

    public void HideText()
    {
        // iTween calls the methods named by onupdate and oncomplete on this GameObject.
        iTween.ValueTo(this.gameObject, new Hashtable
        {
            {"from", sprite.color},
            {"to", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0) },
            {"time", 0.2f }, 
            {"onupdate", "OnColorUpdated"},
            {"oncomplete", "OnColorCompleted"}
        });
    }
}
