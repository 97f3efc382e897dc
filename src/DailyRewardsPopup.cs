/*
 * Runs the daily rewards popup. Initialize pops each reward tile in with a staggered delay and
 * brings the claim button in after them. OKButtonPressed starts ClaimRoutine, which reads the
 * claimed car count and then reports the claim to DailyRewardsManager. On day 4 with fewer than
 * four cars it shows the car-unlocked panel through CarClaimRoutine before closing; otherwise it
 * closes at once. claimedDay must be set by Initialize before the button is pressed.
 */
using GarnoNo;
using GarnoNo.Popup;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsPopup : PopupBase
{
    [SerializeField]
    private List<DailyRewardButton> buttons;

    [SerializeField]
    private Button claimButton;

    [SerializeField]
    GameObject rewardPanel;
    [SerializeField]
    GameObject carUnlockedPanel;
    [SerializeField]
    GameObject carGroup;
    [SerializeField]
    GameObject carUnlockedText;
    [SerializeField]
    Image CarClaimImage, CarClaimShadow;
	/// <summary>
	/// Written by Initialize and compared with 4 in ClaimRoutine to decide whether a car is
	/// unlocked.
	/// </summary>
	public int claimedDay;

    public void Initialize(int claimedDay)
    {
        SoundManager.PlaySound(AudioTypes.Popup);

        // Worked timing with seven buttons: tiles start at 0.5, 0.6 … 1.1 s. After the loop the
        // delay is 1.2 s, and the extra two steps bring the claim button in at 1.4 s.
        float popInDelayStep = .1f;
        float popInDelay = .5f;

        claimButton.transform.localScale = Vector3.zero;
        claimButton.interactable = true;

        foreach (DailyRewardButton btn in buttons)
        {
            // Stopping any running tween before zeroing the scale keeps a tween from an earlier
            // opening from overriding the new pop-in.
            iTween.Stop(btn.gameObject);

            btn.transform.localScale = Vector3.zero;

            iTween.ScaleTo(btn.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", popInDelay, "easetype", iTween.EaseType.easeOutBack));
            popInDelay += popInDelayStep;
        }

        popInDelay += popInDelayStep * 2f;

        iTween.ScaleTo(claimButton.gameObject, iTween.Hash("scale", Vector3.one, "time", .25f, "delay", popInDelay, "easetype", iTween.EaseType.easeOutBack));

        this.claimedDay = claimedDay;
    }

    /// <summary>
    /// Maps val from 0..1 to a brightness of 1..0.5 on the claim button graphic, keeping hue and
    /// saturation. For example, val 0.5 gives a value of 0.75.
    /// </summary>
    void OnClaimButtonValueUpdate(float val)
    {
        float newVal = Mathf.Lerp(1f, .5f, val);
        ColorHSV colHSV = new ColorHSV(claimButton.targetGraphic.color);
        colHSV.v = newVal;
        claimButton.targetGraphic.color = colHSV;
    }

    #region Properties

    public List<DailyRewardButton> GetButtons()
    {
        return buttons;
    }

    #endregion

    #region Events

    public void OKButtonPressed()
    {
        SoundManager.PlaySound(AudioTypes.DailyClaim);
        StartCoroutine(ClaimRoutine());
    }

    IEnumerator ClaimRoutine()
    {
        // The count is read before DailyRewardButtonPressed, so the sprite index is the number of
        // cars owned before this claim.
        int cars = DailyRewardsManager.Instance.ClaimedCars;
        DailyRewardsManager.Instance.DailyRewardButtonPressed();
        if (claimedDay == 4 && cars < 4)
        {
            // cars is below 4 here, so the index stays within 0 to 3.
            CarClaimImage.sprite = CarClaimShadow.sprite = DailyRewardsManager.Instance.DailyCarImages[cars];
            StartCoroutine(CarClaimRoutine());
        }
        else
        {
            claimButton.interactable = false;
            Close(0f);
        }
        yield return null;   
    }
	
    /// <summary>
    /// Timeline: the car group grows to 1.5x over 2 s and the text pops in over 0.5 s. The unlock
    /// sound plays at 0.5 s, both shrink away at 2.5 s, and the popup closes with a 0.5 s delay.
    /// </summary>
    IEnumerator CarClaimRoutine()
    {
        rewardPanel.SetActive(false);
        carUnlockedPanel.SetActive(true);

        carGroup.transform.localScale = carUnlockedText.transform.localScale = Vector3.zero;
        iTween.ScaleTo(carGroup, iTween.Hash("scale", Vector3.one * 1.5f, "time", 2f, "easetype", iTween.EaseType.easeOutExpo));
        iTween.ScaleTo(carUnlockedText, iTween.Hash("scale", Vector3.one, "time", .5f, "easetype", iTween.EaseType.easeOutBack));
        yield return new WaitForSeconds(.5f);
        SoundManager.PlaySound(AudioTypes.DailyCarUnlock);
        yield return new WaitForSeconds(2f);
        iTween.ScaleTo(carGroup, iTween.Hash("scale", Vector3.zero, "time", .5f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(carUnlockedText, iTween.Hash("scale", Vector3.zero, "time", .5f, "easetype", iTween.EaseType.easeInBack));
        Close(.5f);
    }
    #endregion

}
