/*
 * The start menu's buttons. They slide in when the menu starts and slide out on Close, when the
 * game begins. The market and missions buttons open their popups.
 */
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;

public class MenuButtons : RGMonoBehaviour
{
    [SerializeField] private MenuButtonItem[] buttonItems;
    [SerializeField] private PopupMarket marketPopupTemplate;
    [SerializeField] private MissionsPopup missionsPopupTemplate;

    private const float SlideDelayStep = 0.05f;
    private const float PopupShowTime = 0.25f;

    private void Start()
    {
        for (int i = 0; i < buttonItems.Length; i++)
        {
            buttonItems[i].Show(i * SlideDelayStep);
        }
    }

    public void Close()
    {
        for (int i = 0; i < buttonItems.Length; i++)
        {
            buttonItems[i].Hide(i * SlideDelayStep);
        }
    }

    public void OnMarketButtonTap()
    {
        var popup = Instantiate(marketPopupTemplate);
        PopupManager.Instance.Show(popup);
        popup.Init();
    }

    public void OnMissionsButtonTap()
    {
        var popup = Instantiate(missionsPopupTemplate);
        PopupManager.Instance.Show(popup);
        // The rows pop in once the popup has scaled up.
        popup.Init(PopupShowTime);
    }
}
