/*
 * Confirmation popup shown after the subscription becomes active. Init starts a coroutine that
 * plays the activation sound and then waits for the given delay. The close button simply closes
 * the popup.
 */
using GarnoNo;
using GarnoNo.Popup;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupVIPComplete : PopupBase
{
    [SerializeField]
    private Image vipTextAnimated;
    [SerializeField]
    private ParticleSystem fireworks;
    [SerializeField]
    private TextMeshProUGUI explanationText;
    [SerializeField]
    private Button closeButton;

    #region Initializations

    private void Start()
    {
    }

    void Update()
    {
    }

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
    }

    public void Init(float delay = 0)
    {
        StartCoroutine(ShowRoutine(delay));
    }

    IEnumerator ShowRoutine(float delay)
    {
        // The sound plays at once, before the wait, so the delay never postpones it.
        SoundManager.PlaySound(AudioTypes.VIPActivate);

        yield return new WaitForSeconds(delay);
    }

    #endregion

    #region Button Interactions

    public void CloseButtonTapped()
    {
        Close();
    }

    #endregion
}
