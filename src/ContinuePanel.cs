/*
 * Runs the timed continue offer shown after a run ends. BeginCountdown is a coroutine that
 * animates the panel in and fills a ring down from 1 to 0. It alternates tick and tock sounds
 * until the configured continue time runs out or isCountdownEnded is set, then leaves the outcome
 * in willContinue. ContinueButtonPressed either shows a rewarded video at once or shows a loading
 * popup and waits up to three seconds for one to load. The rewarded-video handlers, AdFinished and
 * NoThanksButtonPressed end the loop through the shared isCountdownEnded flag; the handlers are
 * subscribed in OnEnable and removed in OnDisable.
 */
using System.Collections;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : RGMonoBehaviour
{
    [SerializeField] private PopupLoading loadingPopupTemplate;
    private PopupLoading loadingPopup;
    [SerializeField] private Button noThanksButton;
    [SerializeField] private Image countdownRing;
    [SerializeField] private Transform countdownImage;
    /// <summary>
    /// Set by buttons and ad event handlers. The countdown loop polls it once per frame and clears
    /// it again when the loop exits.
    /// </summary>
    [SerializeField] private bool isCountdownEnded;
    [SerializeField] private Image glowImage;

    /// <summary>
    /// Cleared at the start of each countdown and set only by a received reward or by AdFinished;
    /// the caller reads it after BeginCountdown returns.
    /// </summary>
    public bool willContinue { get; private set; }

    private CanvasGroup _cg;
    /// <summary>
    /// While true, the countdown and tick timers stop advancing, so watching an ad does not use up
    /// the continue time.
    /// </summary>
    private bool isAdInProgress;
    /// <summary>
    /// Tells WaitToShowAds whether OnRewardedLoaded fired inside its three-second window.
    /// </summary>
    private bool didShowAd;
    private CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

    /// <summary>
    /// Must run as a coroutine. It returns only when time runs out or isCountdownEnded is set;
    /// delay offsets the pop-in of the countdown image.
    /// </summary>
    public IEnumerator BeginCountdown(float delay, float delayStep)
    {
        OnGlowFadeUpdate(0);
        
        countdownImage.localScale = Vector3.zero;
        noThanksButton.transform.localScale = Vector3.one;
        scaleInEase = iTween.EaseType.easeOutBack;
        
        countdownRing.fillAmount = 1;
        OnNoThanksFadeUpdate(0);
        var del = delay;
        iTween.ScaleTo(countdownImage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", del, "easetype", iTween.EaseType.easeOutBack));
        del += delayStep;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "onupdate", nameof(OnGlowFadeUpdate), "easetype", iTween.EaseType.linear));
        
        cg.interactable = cg.blocksRaycasts = true;
        cg.alpha = 1;

        var timer = 0f;
        var noThanksRevealed = false;
        willContinue = false;
        isCountdownEnded = false;
        var noThanksPopTime = 0.5f;

        var tickTockTimer = 0f;
        var tickTockRate = 0.5f;
        bool tick = false;
        
        // ContinueTime is read again from settings every frame. The ring fill is 1 minus the
        // elapsed fraction, so with ContinueTime 10 and timer 2.5 the fill is 0.75.
        while (timer < GameManager.Instance.GameSettings.ContinueTime)
        {
            if (!isAdInProgress)
            {
                timer += TimeManager.DeltaTime;
                tickTockTimer += TimeManager.DeltaTime;
            }

            // Subtracting the rate instead of zeroing keeps the leftover time, so the 0.5 s
            // cadence holds when frames overshoot. At most one sound plays per frame.
            if (tickTockTimer >= tickTockRate)
            {
                tickTockTimer -= tickTockRate;
                if (tick)
                {
                    SoundManager.PlaySound(AudioTypes.Tick);
                }
                else
                {
                    SoundManager.PlaySound(AudioTypes.Tock);
                }

                tick = !tick;
            }
            
            countdownRing.fillAmount = 1 - (timer / GameManager.Instance.GameSettings.ContinueTime);
            // The fade starts noThanksPopTime early so the button is fully shown and interactable
            // right at NoThanksRevealTime; a reveal time of 3 starts the fade at timer 2.5. The
            // flag keeps the tween from starting twice.
            if (!noThanksRevealed && timer >= GameManager.Instance.GameSettings.NoThanksRevealTime - noThanksPopTime)
            {
                noThanksRevealed = true;
                iTween.ValueTo(noThanksButton.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", noThanksPopTime, "easetype", iTween.EaseType.linear, "onupdate", nameof(OnNoThanksFadeUpdate), "onupdatetarget", gameObject, "oncomplete", nameof(OnNoThanksFadeComplete), "oncompletetarget", gameObject));
            }

            if (isCountdownEnded)
            {
                break;
            }

            yield return null;
        }

        // Cleared so a leftover flag cannot end the next countdown at once. The button is disabled
        // so no press arrives after the decision.
        isCountdownEnded = false;
        noThanksButton.interactable = false;
        scaleOutEase = iTween.EaseType.easeInBack;
    }

    private void OnGlowFadeUpdate(float val)
    {
        glowImage.color = glowImage.color.ChangeAlpha(val);
    }
    
    private void OnNoThanksFadeUpdate(float val)
    {
        noThanksButton.targetGraphic.color = noThanksButton.targetGraphic.color.ChangeAlpha(val);
    }

    private void OnNoThanksFadeComplete()
    {
        noThanksButton.interactable = true;
    }

    void Start()
    {
    }

    /// <summary>
    /// Also drops the loaded handler, which is added only while ContinueButtonPressed waits for an
    /// ad; removing a handler that is not attached to a C# event has no effect.
    /// </summary>
    private void RemoveEvents()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedLoaded;
    }

    /// <summary>
    /// Alpha falls linearly from 1 over 0.25 s. ResetImages then sets it to exactly 0 and turns
    /// input off.
    /// </summary>
    public IEnumerator FadeOut()
    {
        var timer = 0f;
        var fadeTime = 0.25f;
        cg.interactable = cg.blocksRaycasts = false;
        while (timer < fadeTime)
        {
            timer += TimeManager.DeltaTime;
            cg.alpha = 1 - timer / fadeTime;
            yield return null;
        }
        
        ResetImages();
    }

    /// <summary>
    /// Leaves the countdown image at full scale and hides the No Thanks button at zero scale.
    /// BeginCountdown sets these back (image to zero, button to one) before animating.
    /// </summary>
    public void ResetImages()
    {
        iTween.Stop(countdownImage.gameObject);
        countdownImage.transform.localScale = Vector3.one;
        noThanksButton.transform.localScale = Vector3.zero;
        cg.interactable = cg.blocksRaycasts = false;
        cg.alpha = 0f;
    }
    
    public void OnEnable()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    /// <summary>
    /// Resumes the paused countdown. willContinue is left as it was, so the player can try again or
    /// let time run out.
    /// </summary>
    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        isAdInProgress = false;
    }
    
    /// <summary>
    /// Only records the reward; the countdown ends when the ad closes.
    /// </summary>
    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        willContinue = true; 
    }
    
    /// <summary>
    /// If the video closes without a reward, clearing isAdInProgress just lets the countdown carry
    /// on.
    /// </summary>
    void OnRewardedVideoClosedEvent(string adUnitId)
    {
        Debug.Log("unity-script: I got RewardedVideoAdClosedEvent");
        isAdInProgress = false; 
        
        if (willContinue)
        {
            isCountdownEnded = true;
        }
    }

    /// <summary>
    /// Polls for up to 3 s of TimeManager time. If no ad was shown in that time, it drops the
    /// loaded handler and declines the continue the same way the No Thanks button does.
    /// </summary>
    private IEnumerator WaitToShowAds()
    {
        var timer = 0f;
        while (timer < 3)
        {
            timer += TimeManager.DeltaTime;

            if (didShowAd)
            {
                break;
            }
            
            yield return null;
        }
        
        HideLoadingPopup();

        if (!didShowAd)
        {
            MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedLoaded;
            NoThanksButtonPressed();
        }
    }
    
    /// <summary>
    /// Otherwise it shows a loading popup, resets didShowAd, starts the three-second wait and
    /// listens for a load event. The countdown keeps running meanwhile, because isAdInProgress is
    /// set only once an ad is shown.
    /// </summary>
    public void ContinueButtonPressed()
    {
        if (AdsManager.Instance.CanShowRewarded())
        {
            isAdInProgress = true;
            AdsManager.Instance.ShowRewarded();   
        }
        else
        {
            ShowLoadingPopup();
            didShowAd = false;
            StartCoroutine(WaitToShowAds());
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedLoaded;
        }
    }

    /// <summary>
    /// Unsubscribes itself so a later load cannot start a second ad, and sets didShowAd so
    /// WaitToShowAds stops waiting.
    /// </summary>
    private void OnRewardedLoaded(string adUnitId)
    {
        isAdInProgress = true;
        AdsManager.Instance.ShowRewarded();
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedLoaded;
        didShowAd = true;
    }

    /// <summary>
    /// Ignored once a reward has been granted, since the countdown is already ending with a
    /// continue.
    /// </summary>
    public void NoThanksButtonPressed()
    {
        if (!willContinue)
        {
            isCountdownEnded = true;
        }
    }

    /// <summary>
    /// Ends the countdown with a continue without waiting for the close event.
    /// </summary>
    public void AdFinished()
    {
        SoundManager.PlaySound(AudioTypes.HappySuccess);
        willContinue = true;
        isCountdownEnded = true;
    }

    private void OnDisable()
    {
        RemoveEvents();
    }

    /// <summary>
    /// The guard keeps at most one loading popup alive.
    /// </summary>
    private void ShowLoadingPopup()
    {
        if (loadingPopup)
        {
            return;
        }
        
        loadingPopup = Instantiate(loadingPopupTemplate);
        PopupManager.Instance.Show(loadingPopup, 0f, false);
    }
    
    /// <summary>
    /// Clears the reference so the next ShowLoadingPopup creates a fresh popup.
    /// </summary>
    private void HideLoadingPopup()
    {
        if (!loadingPopup)
        {
            return;
        }
        
        loadingPopup.Close(0f);
        loadingPopup = null;
    }
}
