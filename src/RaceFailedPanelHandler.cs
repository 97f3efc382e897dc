/*
 * Shows the race-failed panel. It sets a header with the percentage completed, pops in the listed
 * elements one after another, optionally offers the rewarded-ad gem button, and then awards one
 * experience point and one gem after all the pop-ins have been scheduled.
 */
using GarnoNo;
using GarnoNo.Popup;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RaceFailedPanelHandler : RGMonoBehaviour
{
    [SerializeField]
    private List<GameObject> uiElements;
    [SerializeField]
    private RubyBonusButton rubyBonusButton;
    [SerializeField]
    private Transform rubyPos;
    [SerializeField]
    private ParticleSystem expParticle;
    [SerializeField]
    private TextMeshProUGUI header;

    #region Initialization

    bool willShowVideoReward
    {
        get
        {
            // The ad button appears only once enough plays have accumulated since the counter was
            // last cleared, and only while a rewarded ad can be shown.
            return CarUserDataManager.Instance.PlayCounter >= GameManager.Instance.GameSettings.BonusRubyButtonShowPlayAmount
               && AdsManager.Instance.CanShowRewarded();
        }
    }

    public void Appear()
    {
        gameObject.SetActive(true);

        int mapLength = RacingManager.Instance.LengthOfRace;
        int trackIndex = RacingManager.Instance.PlayerCar.RacingStats.RoadIndex;
        // Multiplies by 100 before dividing and then floors. For example, road index 37 on a
        // length of 120 gives 3700/120 = 30.83, shown as "30% Completed".
        header.text = string.Format("{0}% Completed", Mathf.FloorToInt(((100F * trackIndex) / mapLength)));

        float popTime = 0.2F;
        float waitTime = 0.05F;

        // time adds up each element's start delay in 0.05 s steps and ends as the delay for
        // AwardBonuses. For example, four elements give 0.2 s, or 0.25 s when the ad button is
        // also shown.
        float time = 0;
        foreach (GameObject objToPopIn in uiElements)
        {
            objToPopIn.transform.localScale = Vector3.zero;
            PopInElement(objToPopIn, popTime, time);
            time += waitTime;
        }

        if (willShowVideoReward)
        {
            rubyBonusButton.gameObject.SetActive(true);
            rubyBonusButton.OnRewardCollected = OnRewardCollected;
            iTween.ScaleTo(rubyBonusButton.gameObject, iTween.Hash("scale", Vector3.one * 1.2F, "time", 0.25F, "delay", time, "easetype", iTween.EaseType.easeOutBack));
            time += waitTime;

            // The counter is cleared as soon as the button is shown, so a fresh run of plays is
            // needed before it can appear again, whether or not the ad is watched.
            CarUserDataManager.Instance.PlayCounter = 0;
        }
        // Invoke looks the method up by its name, so renaming AwardBonuses requires changing this
        // string as well.
        Invoke("AwardBonuses", time);
    }

    void AwardBonuses()
    {
        CarUserDataManager.Instance.Experience++;
        expParticle.Play();
        GameManager.Instance.CurrencyPanel.AddValueWithAnimation(rubyPos, 1);
    }

    void PopInElement(GameObject obj, float time, float delay)
    {
        iTween.ScaleTo(obj, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
    }
    #endregion

    #region Button Interactions

    public void OnRestartButtonClick(bool isDouble)
    {
        GameManager.RestartGame();
    }

    void OnRewardCollected()
    {
        CarUserDataManager.Instance.PlayCounter = 0;
        rubyBonusButton.RubyBonusScaleOut();
    }
    #endregion
}
