/*
 * Runs the title overlay that hides itself on the first screen touch. Hide closes the menu
 * buttons, shows the start line and fades the canvas group from 1 to 0 over 0.5 s. When the fade
 * completes, the overlay deactivates and tells the game manager to start. The isAnimating flag is
 * reset only in Start, so Hide runs at most once per activation.
 */
using UnityEngine;
using GarnoNo;

public class StartMenu : RGMonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup = null;
    [SerializeField] MenuButtons menuButton = null;
	[SerializeField] StartLine startLine = null;

    bool isAnimating = false;
    
    void Start(){
        isAnimating = false;
    }

    public void Hide(){
        if (isAnimating) return;

        // The game manager is flagged before the fade starts.
        GameManager.Instance.IsStartAnimationPlaying = true;

        isAnimating = true;
        menuButton.Close();
		startLine.ShowElements();

        // With no target given, the alpha and completion callbacks are sent to this object.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", .5f, "easetype", iTween.EaseType.linear,
           "onUpdate", "OnAlphaUpdate", "oncomplete", "OnCloseCompleted"));
    }

    public void Update(){
        if (isAnimating) return;
        if (InputManager.ScreenTouchDown) Hide();
    }

    void OnAlphaUpdate(float value){
        canvasGroup.alpha = value;
    }

    void OnCloseCompleted()
    {
        gameObject.SetActive(false);
        GameManager.Instance.StartGame();
    }
}
