/*
 * Runs an expandable settings tray. Tapping the settings button toggles between Open and Close.
 * Each of these tweens the background width and the size of each option button through by-name
 * update callbacks, and rotates the settings button. The rotation's completion callback re-enables
 * the settings button and, after a close, deactivates the option buttons. The sound preference is
 * persisted in PlayerPrefs. The haptic, sound and consent states are mirrored into each button's
 * Animator "IsActive" bool, and consent changes reach the panel through listeners subscribed in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Haptic;

public class SettingsPanel : RGMonoBehaviour
{
    /// <summary>
    /// Only the width is tweened, between 0 when closed and 290 when open, so the height set in the
    /// scene is kept.
    /// </summary>
    [SerializeField] RectTransform background = null;
    [SerializeField] RectTransform soundButton = null;
    [SerializeField] RectTransform hapticButton = null;
    [SerializeField] RectTransform restoreButton = null;
    [SerializeField] RectTransform consentButton = null;
    [SerializeField] Button settingsButton = null;

    /// <summary>
    /// Set at the start of Open and Close rather than when the tween ends, so OnAnimationComplete
    /// sees the target state.
    /// </summary>
    bool isOpen = false;

    /// <summary>
    /// Stored as an int where 0 means disabled, and the default of 1 leaves sound on when nothing
    /// has been saved yet; setting true writes 0.
    /// </summary>
    public bool IsSoundDisabled
    {
        get => (PlayerPrefs.GetInt("SoundSettingKey", 1) == 0);
        set => PlayerPrefs.SetInt("SoundSettingKey", value ? 0 : 1);
    }

    /// <summary>
    /// The initial HandleConsentButtonInteractivity call sets the button state now instead of
    /// waiting for the first consent event.
    /// </summary>
    void Start()
    {
        isOpen = false;
        CustomConsentDialogManager.Instance.ConsentCheckListener += UpdateConsentButton;
        CustomConsentDialogManager.Instance.ConsentCheckListener += HandleConsentButtonInteractivity;
        HandleConsentButtonInteractivity();
        restoreButton.gameObject.GetComponent<Button>().interactable = false;
    }

    public void HandleConsentButtonInteractivity()
    {
        // A null result, meaning applicability is unknown, leaves the consent button disabled.
        consentButton.GetComponent<Button>().interactable = MoPubAndroid.IsGdprApplicable ?? false;
    }

    /// <summary>
    /// The settings button stays non-interactable until the 0.3 s rotation calls
    /// OnAnimationComplete, which blocks a second toggle mid-animation.
    /// </summary>
    void Open()
    {
        SoundManager.PlaySound(AudioTypes.SlideOpen);

        isOpen = true;
        settingsButton.interactable = false;
        iTween.Stop(gameObject);

        // Tweens start from the current sizeDelta, so a toggle during an unfinished tween
        // continues from the present size.
        iTween.ValueTo(background.gameObject, iTween.Hash(
           "from", background.sizeDelta,
           "to", new Vector2(290, background.sizeDelta.y),
           "time", 0.2f,
           "easetype", iTween.EaseType.easeOutBack,
           "onupdate", "OnBackgroundSizeUpdate",
           "onupdatetarget", gameObject));

        // Each button is activated before its tween so it is visible while growing from its
        // collapsed size; the delays 0.05, 0.1, 0.15 and 0.2 make sound, haptic, restore and
        // consent pop in one after another.
        soundButton.gameObject.SetActive(true);
        iTween.ValueTo(soundButton.gameObject, iTween.Hash(
           "from", soundButton.sizeDelta,
           "to", new Vector2(41, 41),
           "time", 0.15f,
           "delay", 0.05f,
           "easetype", iTween.EaseType.easeOutBack,
           "onupdate", "OnSoundButtonSizeUpdate",
           "onupdatetarget", gameObject));

        hapticButton.gameObject.SetActive(true);
        iTween.ValueTo(hapticButton.gameObject, iTween.Hash(
           "from", hapticButton.sizeDelta,
           "to", new Vector2(41, 41),
           "time", 0.15f,
           "delay", 0.1f,
           "easetype", iTween.EaseType.easeOutBack,
           "onupdate", "OnHapticButtonSizeUpdate",
           "onupdatetarget", gameObject));

        restoreButton.gameObject.SetActive(true);
        iTween.ValueTo(restoreButton.gameObject, iTween.Hash(
           "from", restoreButton.sizeDelta,
           "to", new Vector2(41, 41),
           "time", 0.15f,
           "delay", 0.15f,
           "easetype", iTween.EaseType.easeOutBack,
           "onupdate", "OnRestoreButtonSizeUpdate",
           "onupdatetarget", gameObject));

        consentButton.gameObject.SetActive(true);
        iTween.ValueTo(consentButton.gameObject, iTween.Hash(
           "from", consentButton.sizeDelta,
           "to", new Vector2(41, 41),
           "time", 0.15f,
           "delay", 0.2f,
           "easetype", iTween.EaseType.easeOutBack,
           "onupdate", "OnConsentButtonSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.RotateTo(settingsButton.gameObject, iTween.Hash("z", -45, "time", 0.3f,
         "easetype", iTween.EaseType.easeOutBack,
         "oncomplete", "OnAnimationComplete",
         "oncompletetarget", gameObject));

        // Animator states are refreshed from the stored settings on every open.
        hapticButton.GetComponent<Animator>().SetBool("IsActive", !RubyHapticManager.IsDisabled);
        soundButton.GetComponent<Animator>().SetBool("IsActive", !IsSoundDisabled);
        UpdateConsentButton();
    }

    /// <summary>
    /// Buttons stay active while shrinking and are only deactivated in OnAnimationComplete. The
    /// delays run in reverse, consent first at 0 and sound last at 0.15, so sound finishes at 0.15
    /// + 0.15 = 0.3 s, together with the 0.3 s rotation.
    /// </summary>
    void Close()
    {
        SoundManager.PlaySound(AudioTypes.SlideOpen);

        isOpen = false;
        settingsButton.interactable = false;
        iTween.Stop(gameObject);

        iTween.ValueTo(background.gameObject, iTween.Hash(
           "from", background.sizeDelta,
           "to", new Vector2(0f, background.sizeDelta.y),
           "time", 0.25f,
           "easetype", iTween.EaseType.easeInBack,
           "onupdate", "OnBackgroundSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.ValueTo(soundButton.gameObject, iTween.Hash(
           "from", soundButton.sizeDelta,
           "to", new Vector2(0f, 0),
           "time", 0.15f,
           "delay", 0.15f,
           "easetype", iTween.EaseType.easeInBack,
           "onupdate", "OnSoundButtonSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.ValueTo(hapticButton.gameObject, iTween.Hash(
           "from", hapticButton.sizeDelta,
           "to", new Vector2(0f, 0),
           "time", 0.15f,
           "delay", 0.10f,
           "easetype", iTween.EaseType.easeInBack,
           "onupdate", "OnHapticButtonSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.ValueTo(restoreButton.gameObject, iTween.Hash(
           "from", restoreButton.sizeDelta,
           "to", new Vector2(0f, 0),
           "time", 0.15f,
           "delay", 0.05f,
           "easetype", iTween.EaseType.easeInBack,
           "onupdate", "OnRestoreButtonSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.ValueTo(consentButton.gameObject, iTween.Hash(
           "from", consentButton.sizeDelta,
           "to", new Vector2(0f, 0),
           "time", 0.15f,
           "delay", 0,
           "easetype", iTween.EaseType.easeInBack,
           "onupdate", "OnConsentButtonSizeUpdate",
           "onupdatetarget", gameObject));

        iTween.RotateTo(settingsButton.gameObject, iTween.Hash("z", 0, "time", 0.3f,
         "easetype", iTween.EaseType.easeOutBack,
         "oncomplete", "OnAnimationComplete",
         "oncompletetarget", gameObject));
    }

    /// <summary>
    /// iTween invokes these update methods by their string names, so renaming one silently breaks
    /// the matching tween.
    /// </summary>
    void OnSoundButtonSizeUpdate(Vector2 value)
    {
        soundButton.sizeDelta = value;
    }

    void OnHapticButtonSizeUpdate(Vector2 value)
    {
        hapticButton.sizeDelta = value;
    }

    void OnRestoreButtonSizeUpdate(Vector2 value)
    {
        restoreButton.sizeDelta = value;
    }

    void OnConsentButtonSizeUpdate(Vector2 value)
    {
        consentButton.sizeDelta = value;
    }

    void OnBackgroundSizeUpdate(Vector2 value)
    {
        background.sizeDelta = value;
    }

    /// <summary>
    /// Driven by the settings-button rotation's oncomplete for both open and close.
    /// </summary>
    public void OnAnimationComplete()
    {
        if (!isOpen)
        {
            restoreButton.gameObject.SetActive(false);
            hapticButton.gameObject.SetActive(false);
            soundButton.gameObject.SetActive(false);
            consentButton.gameObject.SetActive(false);
        }

        settingsButton.interactable = true;
    }

    public void OnSettingsButtonTap()
    {
        if (isOpen) Close();
        else Open();
    }

    public void OnHapticButtonTap()
    {
        RubyHapticManager.IsDisabled = !RubyHapticManager.IsDisabled;
        hapticButton.GetComponent<Animator>().SetBool("IsActive", !RubyHapticManager.IsDisabled);
    }

    /// <summary>
    /// Flips the persisted flag and applies it at once through the global AudioListener volume, 0
    /// or 1.
    /// </summary>
    public void OnMusicButtonTap()
    {
        IsSoundDisabled = !IsSoundDisabled;
        AudioListener.volume = IsSoundDisabled ? 0 : 1;
        soundButton.GetComponent<Animator>().SetBool("IsActive", !IsSoundDisabled);
    }

    public void OnRestoreButtonTap()
    {
        MonoSingleton<PurchaseManager>.Instance.RestorePurchases();
    }

    public void OnConsentButtonTap()
    {
        CustomConsentDialogManager.Instance.ShowConsentDialog(isInitialShow: false);
    }

    /// <summary>
    /// The consent button shows as active only when the consent manager reports full consent.
    /// </summary>
    public void UpdateConsentButton()
    {
        consentButton.GetComponent<Animator>().SetBool("IsActive", CustomConsentDialogManager.Instance.FullConsent);
    }

    public void OnLeaderboardButtonTap()
    {
        GameCenterManager.Instance.ShowLeaderboard();
    }
}
