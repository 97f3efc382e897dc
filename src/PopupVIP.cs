/*
 * Shows the weekly subscription offer and fills its price and terms text from the purchase
 * manager. It closes itself when the subscription purchase completes. Init subscribes to the
 * purchase-completed and purchase-initialized events and clears both pending VIP popup flags;
 * OnDisable removes those subscriptions. The texts are built at Start and built again when
 * purchasing reports that it has initialized, so they show whatever price text the purchase
 * manager returns at that point.
 */
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using TMPro;

public class PopupVIP : PopupBase
{
    [SerializeField]
    private TextMeshProUGUI buttonPriceText;
    [SerializeField]
    private TextMeshProUGUI termsText;
    [SerializeField]
    private PopupVIPComplete popupVIPCompleteTemplate;

    #region Initializations

    private void Start()
    {
        UpdateTexts();
    }

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
    }

    private void UpdateTexts()
    {
        // Both texts ask the purchase manager for the price of the same VIP product id. The terms
        // text uses TextMeshPro rich-text tags for alignment, colour, size and two link ids.
        buttonPriceText.text = string.Format("3 day free trial, then {0} per week", PurchaseManager.Instance.GetItemPriceText("com.belvotec.slingdrift.vip"));
        termsText.text = string.Format("<align=\"center\">Subscription Terms (Sling Drift)</align>\n\nVIP Access offers a weekly subscription for "+ PurchaseManager.Instance.GetItemPriceText("com.belvotec.slingdrift.vip") + " after a 3 day free trial. Upon purchase of this subscription, you will immediately receive: 3 new legendary cars, 200% extra gems from daily gift and gameplay, and remove all ads. There are 2 additional legendary cars that are unlockable with sustained VIP access. You will receive the first after (2) paid subscription weeks, and the second after (4) paid subscription weeks. This is an auto-renewable subscription. The payment is charged to your iTunes account after purchase confirmation. Your subscription is renewed unless you turn it off at least 24 hours before the period ends. Your account will be charged for renewal as well. See below links for more information.\n\n<#FFFFFFFF><align=\"center\"><link=\"id_1\"> <size=\"20%\"><u>Subscription Terms</u></size> </link></align></color>\n\n<#FFFFFFFF><align=\"center\"><link=\"id_2\"> <size=\"20%\"><u>Privacy Policy and Terms of Use</u></size> </link></align></color>\n\n");
    }

    public void Init()
    {
        SoundManager.PlaySound(AudioTypes.Popup);

        PurchaseManager.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
        PurchaseManager.Instance.OnPurchaseInitialized += OnPurchaseInit;

        CarUserDataManager.Instance.WillShowVIPPopup = false;
        CarUserDataManager.Instance.WillShowRoutineVIPPopup = false;
    }

    private void OnPurchaseInit()
    {
        UpdateTexts();
    }

    #endregion

    #region Button Interactions

    private void OnPurchaseCompleted(string id)
    {
        // Only the VIP product closes the popup; completions for any other item are ignored.
        if (id == "com.belvotec.slingdrift.vip")
        {
            Close();
        }
    }

    public void OnPurchaseButtonTap()
    {
        PurchaseManager.Instance.PurchaseVIP();
    }

    public void CloseButtonPressed()
    {
        Close();
    }

    #endregion

    /// <summary>
    /// base.Close runs first. If the subscription is now active, a confirmation popup is
    /// instantiated, shown with the same delay and initialised. Closing after a successful purchase
    /// therefore always leads to the confirmation.
    /// </summary>
    public override void Close(float delay = 0)
    {
        base.Close(delay);
        if (PurchaseManager.Instance.IsSubActive) {
            PopupVIPComplete popupVipComplete = Instantiate(popupVIPCompleteTemplate);
            PopupManager.Instance.Show(popupVipComplete, delay, false);
            popupVipComplete.Init();
        }
    }

    void OnDisable()
    {
        // Returns early if the purchase manager instance no longer exists before unsubscribing.
        if (!PurchaseManager.Instance)
        {
            return;
        }

        PurchaseManager.Instance.OnPurchaseCompleted -= OnPurchaseCompleted;
        PurchaseManager.Instance.OnPurchaseInitialized -= OnPurchaseInit;
    }
}
