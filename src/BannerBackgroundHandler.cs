/*
 * Start sets the image height and initial visibility from the ads manager; while enabled, a MAX
 * banner-load event turns it on, and nothing here turns it off later.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;

public class BannerBackgroundHandler : RGMonoBehaviour
{
    [SerializeField] private Image backgroundImage;

    void Start()
    {
        // Keeps the width; height becomes 90, or 140 on notched phones.
        backgroundImage.rectTransform.sizeDelta = new Vector2(backgroundImage.rectTransform.sizeDelta.x, 90f);
        if(Helper.IsIPhoneX)
            backgroundImage.rectTransform.sizeDelta += Vector2.up * 50f;

        if (AdsManager.Instance.HasBanner)
        {
            backgroundImage.gameObject.SetActive(true);
        }
        else
        {
            backgroundImage.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Unsubscribed in OnDisable so the static event keeps no handler for a disabled component.
        MaxSdkCallbacks.OnBannerAdLoadedEvent += MaxSdkCallbacks_OnBannerAdLoadedEvent;
    }

    void OnDisable()
    {
        MaxSdkCallbacks.OnBannerAdLoadedEvent -= MaxSdkCallbacks_OnBannerAdLoadedEvent;
    }

    private void MaxSdkCallbacks_OnBannerAdLoadedEvent(string obj)
    {
        backgroundImage.gameObject.SetActive(true);
    }
}
