/*
 * Shows the player's currency in a text label and keeps the displayed value apart from the stored
 * total in CarUserDataManager. AddValueWithAnimation adds to the stored total at once. The ruby
 * flow animation then raises the displayed value piece by piece as each ruby reaches the icon, and
 * Sync snaps the display back to the stored total.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Currency : RGMonoBehaviour
{
    [SerializeField] private Camera uiCamera;
    [SerializeField] private TextMeshProUGUI valueText;
    [SerializeField] private RubyFlowHandler rubyFlow;
    [SerializeField] private Transform rubyIconTransform;
    public UnityAction OnCurrencyUpdate;

    /// <summary>
    /// Can lag behind the stored total while a ruby flow is running.
    /// </summary>
    private double visibleCurrency;
    
    public RubyFlowHandler RubyFlow => rubyFlow;

    public double VisibleCurrency
    {
        set
        {
            visibleCurrency = value;
            UpdateUI();
        }
        get { return visibleCurrency; }
    }

    void Start()
    {
        Sync();
        SetupRubyFlow();
    }

    public void Sync()
    {
        VisibleCurrency = CarUserDataManager.Instance.Currency;
    }

    public void UpdateUI()
    {
        valueText.SetText(VisibleCurrency.ToString());
    }

    public void IncreaseVisibleCurrency(int amount)
    {
        VisibleCurrency += amount;
    }

    public void SetValuePermanent(int value)
    {
        CarUserDataManager.Instance.Currency = value;
        Sync();
        OnCurrencyUpdate?.Invoke();
    }

    public void AddValueWithAnimation(Transform rubyStartingPos, int claimedRubies, bool isDistorted = true)
    {
        CarUserDataManager.Instance.Currency += claimedRubies;
        float flowRate = 15f;

        // Small amounts slow the flow. For 45 rubies, 45/15 = 3 is below 10, so the rate is
        // max(4.5, 1) = 4.5; 300 rubies gives 20 and keeps 15; 5 rubies gives max(0.5, 1) = 1.
        if (claimedRubies / 15f < 10) {
            flowRate = Mathf.Max(claimedRubies / 10f, 1);
        }
        if (isDistorted)
        {
            rubyFlow.SpawnRubyFlowDistorted(claimedRubies, flowRate, 50, rubyStartingPos, rubyIconTransform);
        }
        else
        {
            rubyFlow.SpawnRubyFlowTwoStep(claimedRubies, flowRate, 50, rubyStartingPos, rubyIconTransform);
        }

        OnCurrencyUpdate?.Invoke();
    }

    private void SetupRubyFlow()
    {
        rubyFlow.SetReferenceCamera(uiCamera).AddOnRubyReach(OnRubyReach);
    }

    /// <summary>
    /// Each arrival adds its amount to the displayed value only, because the stored total was
    /// already updated.
    /// </summary>
    void OnRubyReach(double amount)
    {
        SoundManager.PlaySound(AudioTypes.RubyCollect);
        IncreaseVisibleCurrency((int)amount);
    }
}
