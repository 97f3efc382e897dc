/*
 * A pooled ranking row for a car that is not the player's. It shows a crown for first place, the
 * car animation, the ordinal rank, the driver name, and the experience and gem rewards. The panel
 * sets the row's background separately through UpdateBackgroundImage.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoNo;

public class RaceOverResultRankingHandler : PoolableObject
{
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image crown;
    [SerializeField]
    private MenuCarAnimationHandler carImage;
    [SerializeField]
    private TextMeshProUGUI rankText;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI expRewardText;
    [SerializeField]
    private TextMeshProUGUI rubyRewardText;

    private int playerRank;

    #region Initialization
    public void UpdateBackgroundImage(Sprite bg)
    {
        backgroundImage.sprite = bg;
    }

    public void Initialize(CarSetup details, int rank, string driverName, int expAmount, int rubyAmount)
    {
        crown.gameObject.SetActive(rank == 0);
        // The car animation start is staggered by 0.1 per rank; for example, rank 2 starts at 0.2.
        float startOffset = 0.1F;
        carImage.Setup(details, startOffset * rank);
        // Converts the zero-based rank to a 1-based number before making the ordinal text.
        rankText.text = (rank + 1).GetOrderText();
        nameText.text = driverName;
        expRewardText.text = string.Format("+{0} xp", expAmount);
        rubyRewardText.text = string.Format("+{0}", rubyAmount);
        playerRank = rank;
    }

    public void PopIn(float time, float delay)
    {
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
    }
    #endregion

    public override void Init() { }
    public override void CleanUp() { }
}
