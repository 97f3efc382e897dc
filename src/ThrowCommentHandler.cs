/*
 * Throws a short comment on screen: a child text scales in, stays a moment, scales out and is
 * hidden. An empty text shows the comment's own wording.
 */
using UnityEngine;
using GarnoNo;
using TMPro;

/// <summary>
/// Shows the comment by chaining iTween scales through oncomplete callbacks sent to this object: a
/// 0.25 s scale-in, then, after showTime, a 0.2 s scale-out, then the text is deactivated.
/// </summary>
public class ThrowCommentHandler : MonoSingleton<ThrowCommentHandler>
{
    [SerializeField] private TextMeshProUGUI commentText;
    [SerializeField] private float showTime = 0.8f;

    public void CommentThrow(ThrowComment comment, string text)
    {
        commentText.text = string.IsNullOrEmpty(text) ? GetDefaultText(comment) : text;

        GameObject target = commentText.gameObject;
        // Stopping the text's tweens first lets a new comment restart at zero scale instead of
        // being cut short by the previous one's scale-out.
        iTween.Stop(target);
        target.SetActive(true);
        target.transform.localScale = Vector3.zero;

        iTween.ScaleTo(target, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.25f,
            "easetype", iTween.EaseType.easeOutBack,
            "oncomplete", "OnCommentShown",
            "oncompletetarget", gameObject));
    }

    private void OnCommentShown()
    {
        iTween.ScaleTo(commentText.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.2f,
            "delay", showTime,
            "easetype", iTween.EaseType.easeInBack,
            "oncomplete", "OnCommentHidden",
            "oncompletetarget", gameObject));
    }

    private void OnCommentHidden()
    {
        commentText.gameObject.SetActive(false);
    }

    private string GetDefaultText(ThrowComment comment)
    {
        switch (comment)
        {
            case ThrowComment.Perfect:
                return "PERFECT!";
            default:
                // Comments without their own wording show the enum name.
                return comment.ToString();
        }
    }
}
