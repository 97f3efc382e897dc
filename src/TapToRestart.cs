/*
 * Animates a restart prompt, with the T key also triggering it from Update. CommentThrow activates
 * the text, then slides this object to local x -100 and scales its y to 1 over 0.25 s. When the
 * slide completes, it eases to local x 8 over 2 s.
 */
using UnityEngine;
using TMPro;
using GarnoNo;

public class TapToRestart : RGMonoBehaviour
{
    [SerializeField] TextMeshProUGUI restartText = null;

    [SerializeField] iTween.EaseType appearEase;
    [SerializeField] iTween.EaseType showEase;
    [SerializeField] iTween.EaseType hideEase;

    void Update(){
        if (Input.GetKeyDown(KeyCode.T))
        {
            CommentThrow();
        }
    }

    public void CommentThrow()
    {
        restartText.gameObject.SetActive(true);
        CommentAnimation();
    }

    void CommentAnimation()
    {
        iTween.MoveTo(gameObject, iTween.Hash("name", "Appear", "time", 0.25f, "easeType", appearEase, "x", -100f, "islocal", true, "oncomplete", "OnAppearComplete"));
        iTween.ScaleTo(gameObject, iTween.Hash("name", "AppearS", "time", .25f, "easeType", appearEase, "y", 1f, "islocal", true));
    }

    void OnAppearComplete()
    {
        // Continues the slide started in CommentAnimation, using showEase instead of appearEase.
        iTween.MoveTo(gameObject, iTween.Hash("name", "Show", "time", 2f, "easeType", showEase, "x", 8f, "islocal", true));
    }

}
