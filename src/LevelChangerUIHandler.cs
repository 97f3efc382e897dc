/*
 * Drives the camera and background during a road level change. TransitionStart zooms the
 * orthographic camera out and starts the speed particles, TransitionMid advances the colour level
 * and swaps the background, and TransitionEnd zooms back in. Every zoom is an iTween value tween
 * that calls OnCameraSizeUpdate by name each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using System.Linq;

public class LevelChangerUIHandler : RGMonoBehaviour 
{
    [SerializeField] private Camera currentCamera = null;
    [SerializeField] private SpeedParticle speedParticle=null;
    [SerializeField] private BackgroundHandler camBackground=null;

    private ReorderableListLevel roadLevels
    {
        get
        {
            return GameManager.Instance.GameSettings.RoadLevelColors;
        }
    }

    /// <summary>
    /// Index into the game settings' road level colour list; it must stay below the list's count or
    /// ElementAt throws. Only TransitionMid changes it here, adding 1 per transition.
    /// </summary>
    public int CurrentColorLevel { get; set; } = 0;

    public void SetBackgroundColor()
    {
        camBackground.ChangeBackgroundColor(roadLevels.List.ElementAt(CurrentColorLevel).BackgroundColor, false);
    }

    public Color GetCurrentLevelColor()
    {
        return roadLevels.List.ElementAt(CurrentColorLevel).BackgroundColor;
    }

    public void TransitionStart(RoadObject road)
    {
        if (currentCamera == null)
        return;

        if (speedParticle != null)
        {
            speedParticle.StartEmitting(road.transform);
        }

        // Zooms out from the current size to 10.5 over one second; TransitionEnd brings it back to
        // 8.5.
        iTween.ValueTo(this.gameObject, new Hashtable()
        {
            {"from",currentCamera.orthographicSize},
            {"to",10.5f },
            {"time",1f },
            {"easetype", iTween.EaseType.easeOutSine },
            { "onUpdate","OnCameraSizeUpdate"}
        });

        if (ThrowCommentHandler.Instance)
        {
            ThrowCommentHandler.Instance.CommentThrow(ThrowComment.Perfect, string.Empty);
        }

        RacingManager.Instance.UpdateFeverValues();
    }

    public void TransitionMid()
    {
        CurrentColorLevel += 1;

        if (speedParticle != null)
        {
            speedParticle.StopEmitting();
        }
        // Passes true here, where SetBackgroundColor passes false, for the newly advanced level.
        camBackground.ChangeBackgroundColor(GetCurrentLevelColor(), true);
    }

    public void TransitionEnd()
    {
        if (currentCamera == null)
            return;

        iTween.ValueTo(this.gameObject, new Hashtable()
        {
            {"from",currentCamera.orthographicSize},
            {"to",8.5f },
            {"time",1f },
            {"easetype", iTween.EaseType.easeInSine },
            { "onUpdate","OnCameraSizeUpdate"}
        });
    }

    public void AnimateToZoom(float size)
    {
        if (currentCamera == null)
            return;

        // Stops any running tween on this object first, so this two-second zoom does not compete
        // with a transition zoom.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, new Hashtable()
        {
            {"from",currentCamera.orthographicSize},
            {"to",size},
            {"time",2f },
            {"easetype", iTween.EaseType.easeOutSine },
            { "onUpdate","OnCameraSizeUpdate"}
        });
    }

    /// <summary>
    /// iTween invokes this by the name given in onUpdate; if it is renamed, the tweens no longer
    /// move the camera.
    /// </summary>
    void OnCameraSizeUpdate(float size)
    {
        if (currentCamera == null)
            return;
        currentCamera.orthographicSize = size;
    }
}
