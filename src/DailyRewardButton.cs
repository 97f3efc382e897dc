/*
 * Shows one day's reward tile: the reward amount, doubled while a subscription is active, plus an
 * animator state and, on tiles that have a car group, either the amount view or a car picture.
 * Initialize does all the work and reads the PurchaseManager and DailyRewardsManager singletons,
 * so both must exist when it runs.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardButton : RGMonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI amountText;

    [SerializeField]
    private int rewardDay;

    [SerializeField]
    private GameObject amountGroup;
    [SerializeField]
    private GameObject carGroup;
    [SerializeField]
    private Image carImage;
    [SerializeField]
    private Image carShadow;
    [SerializeField]
    private Image rubyIcon;

    public Transform RubyPos
    {
        get
        {
            return rubyIcon.transform;
        }
    }

    /// <summary>
    /// claimedCars defaults to 4, which lands in the default case and shows the amount. For
    /// example, amount 10 with an active subscription displays "+20".
    /// </summary>
    public void Initialize(int amount, DailyRewardState state, int claimedCars = 4)
    {
        amount *= ((MonoSingleton<PurchaseManager>.Instance.IsSubActive) ? 2 : 1);
        amountText.text = string.Format("+{0}", amount.ToString());

        // The State integer is set before the trigger fires, so the transition sees the new state.
        animator.SetInteger("State", (int)state);
        animator.SetTrigger("OnStateChange");
        
        // Tiles with no car group assigned skip this block and only update the amount text and
        // animator.
        if(carGroup != null)
        {
            switch (claimedCars)
            {
                // Cases 0 to 3 each show DailyCarImages at the same index on both the car and its
                // shadow. Any other value, including a negative one, hides the car and shows the
                // amount.
                case 0:
                    amountGroup.SetActive(false);
                    carGroup.SetActive(true);
                    Sprite sp = DailyRewardsManager.Instance.DailyCarImages[0];
                    carShadow.sprite = sp;
                    carImage.sprite = sp;
                    break;
                case 1:
                    amountGroup.SetActive(false);
                    carGroup.SetActive(true);
                    Sprite sp1 = DailyRewardsManager.Instance.DailyCarImages[1];
                    carShadow.sprite = sp1;
                    carImage.sprite = sp1;
                    break;
                case 2:
                    amountGroup.SetActive(false);
                    carGroup.SetActive(true);
                    Sprite sp2 = DailyRewardsManager.Instance.DailyCarImages[2];
                    carShadow.sprite = sp2;
                    carImage.sprite = sp2;
                    break;
                case 3:
                    amountGroup.SetActive(false);
                    carGroup.SetActive(true);
                    Sprite sp3 = DailyRewardsManager.Instance.DailyCarImages[3];
                    carShadow.sprite = sp3;
                    carImage.sprite = sp3;
                    break;
                default:
                    amountGroup.SetActive(true);
                    carGroup.SetActive(false);
                    break;
            }
        }
    }
}
