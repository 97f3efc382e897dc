/*
 * One row of the missions popup: number, description and progress, drawn as done (skipped ones in
 * their own colour), active or locked with the mission colours and sprites of GameSettings. The
 * active row's skip button completes the mission for rubies, at a price that rises with every
 * skip.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws one pooled mission row from MissionInfo, which the caller must set, along with Popup,
/// before Initialize; CleanUp clears both when the row goes back to the pool. Initialize picks
/// icons, colours and sprites from two things: whether the mission is completed and whether this
/// row is the active one. PopIn scales the row in after a delay. The skip button hands the purchase
/// to MissionsManager and, on success, asks Popup to scroll.
/// </summary>
public class MissionButton : PoolableObject
{
    [SerializeField] private TextMeshProUGUI numberText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI progressText;
    [SerializeField] private Image background;
    [SerializeField] private Image progressBackground;
    [SerializeField] private GameObject completedIcon;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject skipButton;
    [SerializeField] private TextMeshProUGUI skipPriceText;

    [HideInInspector] public BaseMission MissionInfo;
    [HideInInspector] public MissionsPopup Popup;

    private Color defaultNumberColor;
    private Color defaultDescriptionColor;

    /// <summary>
    /// Awake runs once per pooled object, so these keep the prefab's own colours, which rows drawn
    /// as not active return to after an earlier use as the active row.
    /// </summary>
    private void Awake()
    {
        defaultNumberColor = numberText.color;
        defaultDescriptionColor = descriptionText.color;
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
        // Stops an unfinished pop-in, so a row taken back mid-tween is not still scaling when it
        // is reused.
        iTween.Stop(gameObject);
        MissionInfo = null;
        Popup = null;
    }

    public void Initialize(int missionNumber, bool isActive)
    {
        GameSettings settings = GameManager.Instance.GameSettings;
        bool isCompleted = MissionInfo.IsCompleted;

        numberText.text = missionNumber.ToString();
        descriptionText.text = MissionInfo.Description;
        progressText.text = MissionInfo.ProgressText;

        completedIcon.SetActive(isCompleted);
        // The lock shows only on rows that are neither done nor active.
        lockIcon.SetActive(!isCompleted && !isActive);
        progressBackground.gameObject.SetActive(!isCompleted);
        skipButton.SetActive(isActive);

        if (isCompleted)
        {
            background.color = MissionInfo.IsSkipped ? settings.SkippedColor : settings.CompletedColor;
        }
        else
        {
            background.color = isActive ? settings.ActiveColor : settings.InactiveColor;
        }

        numberText.color = isActive ? settings.ActiveMissionTextColor : defaultNumberColor;
        descriptionText.color = isActive ? settings.ActiveMissionTextColor : defaultDescriptionColor;
        progressText.color = isActive ? settings.ActiveMissionProgressColor : settings.NonActiveMissionProgressColor;
        progressBackground.sprite = isActive ? settings.ActiveMissionProgressBackground : settings.NonActiveMissionProgressBackground;

        if (isActive)
        {
            // The price is read at each draw: with a base of 10, an increment of 5 and two earlier
            // skips, the row shows 20.
            skipPriceText.text = MissionsManager.Instance.SkipPrice.ToString();
        }
    }

    public void PopIn(float delay)
    {
        // Starting from zero keeps the row invisible through its delay.
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.25f,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutBack
        ));
    }

    public void OnSkipButtonTap()
    {
        // False when every mission is done or the rubies cannot be spent; the row is then left as
        // it is.
        if (!MissionsManager.Instance.SkipActiveMission())
        {
            SoundManager.PlaySound(AudioTypes.Error);
            return;
        }
        Popup.ScrollToNewMission();
    }
}
