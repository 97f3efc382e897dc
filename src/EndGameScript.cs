/*
 * Runs the end-of-run screen as a coroutine. It fades the panel in and pops in the score, plus the
 * best-score group when the high score beats the default, with staggered delays. If a continue is
 * offered it runs the ContinuePanel countdown. On success it resumes the game and hides
 * everything; otherwise it fades the panel out, ends the game, tries an interstitial and pops in
 * the optional ruby bonus button and the retry button.
 */
using System.Collections;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndGameScript : RGMonoBehaviour
{
    [SerializeField] private TextMeshProUGUI currentScoreText;
    [SerializeField] private TextMeshProUGUI bestScoreText;
    [SerializeField] private GameObject bestScoreGroup;
    [SerializeField] private GameObject retryButton;
    [SerializeField] private RubyBonusButton rubyBonusButton;
    [SerializeField] private ContinuePanel continuePanel;
    
    private CanvasGroup _cg;
    private CanvasGroup cg => _cg ?? (_cg = GetComponent<CanvasGroup>());

    public IEnumerator ShowEndRoutine(int score, int bestScore, bool isBest, bool withContinue = false)
    {
        rubyBonusButton.gameObject.SetActive(false);
        currentScoreText.text = score.ToString();
        bestScoreText.text = bestScore.ToString();

        cg.blocksRaycasts = cg.interactable = true;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.2f, "onupdate", nameof(OnFadeUpdate), "easetype", iTween.EaseType.linear));
        
        // Every animated element starts at zero scale so each ScaleTo pops it in.
        currentScoreText.transform.localScale = retryButton.transform.localScale = rubyBonusButton.transform.localScale = bestScoreGroup.transform.localScale = Vector3.zero;
        
        // Removing the handler before adding it keeps a single subscription when the routine runs
        // again.
        rubyBonusButton.OnRewardCollected -= OnRewardCollected;
        rubyBonusButton.OnRewardCollected += OnRewardCollected;
        
        yield return new WaitForSeconds(0.2f);
        
        // Each popped element adds 0.1 s to delTimer so they appear in turn: the score at 0, the
        // best group at 0.1, and so on.
        var del = 0.1f;
        var delTimer = 0f;
        
        iTween.ScaleTo(currentScoreText.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", delTimer, "easetype", iTween.EaseType.easeOutBack));
        delTimer += del;

        if (CarUserDataManager.Instance.HighScore > CarUserDataManager.Instance.DefaultHighscore)
        {
            iTween.ScaleTo(bestScoreGroup, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", delTimer, "easetype", iTween.EaseType.easeOutBack));
            delTimer += del;
        }

        var isSuccess = false;
        
        if (withContinue)
        {
            continuePanel.gameObject.SetActive(true);
            // Waits for the whole countdown and passes on the current stagger delay for the
            // countdown image.
            yield return continuePanel.BeginCountdown(delTimer, del);
            
            isSuccess = continuePanel.willContinue;
            
            if (isSuccess)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.2f, "onupdate", nameof(OnFadeUpdate), "easetype", iTween.EaseType.linear));
                GameManager.Instance.ResumeGame();

                // Waits for the 0.2 s fade-out to finish before disabling input and hiding the
                // panels.
                yield return new WaitForSeconds(0.25f);
            
                cg.blocksRaycasts = cg.interactable = false;
            
                continuePanel.ResetImages();
                continuePanel.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
            else
            {
                yield return continuePanel.FadeOut();
                continuePanel.gameObject.SetActive(false);

                // Restarts the stagger, since the earlier elements are already showing.
                delTimer = 0f;
            }
        }

        if (!isSuccess)
        {
            GameManager.Instance.EndGame();
            
            AdsManager.Instance.TryShowInterstitial();

            if (willShowVideoReward)
            {
                rubyBonusButton.gameObject.SetActive(true);
                iTween.ScaleTo(rubyBonusButton.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.25f, "delay", delTimer, "easetype", iTween.EaseType.easeOutBack));
                delTimer += del;

                // Reset when the bonus button is offered, so the play count starts over.
                CarUserDataManager.Instance.PlayCounter = 0;
            }

            iTween.ScaleTo(retryButton, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", delTimer, "easetype", iTween.EaseType.easeOutBack));
            delTimer += del;
        }
    }

    /// <summary>
    /// True when the play counter has reached the configured amount and a rewarded ad can be shown
    /// right now.
    /// </summary>
    private bool willShowVideoReward
    {
        get
        {
            return CarUserDataManager.Instance.PlayCounter >= GameManager.Instance.GameSettings.BonusRubyButtonShowPlayAmount && AdsManager.Instance.CanShowRewarded();
        }
    }
    
    private void OnFadeUpdate(float val)
    {
        cg.alpha = val;
    }

    public void RetryButtonPressed()
    {
        GameManager.RestartGame();
    }

    void OnRewardCollected()
    {
        CarUserDataManager.Instance.PlayCounter = 0;
        rubyBonusButton.RubyBonusScaleOut();
    }
}
