/*
 * Animates the race-won results. The flags and title pop in first, then one ranking row per car in
 * finishing order, then the retry button, and finally the player's rank reward is granted. Rows
 * are taken from the object pool and parented under the ranking layout. The player's row is a
 * separate type whose rewarded-ad callback is GiveBonusToPlayer, so watching the ad grants the
 * same rank reward a second time.
 */
using GarnoNo;
using GarnoNo.Popup;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RaceCompletedPanelHandler : RGMonoBehaviour
{
    [SerializeField]
    private Transform rankingLayout;
    [SerializeField]
    private Transform raceFlags;
    [SerializeField]
    private Transform raceOverText;
    [SerializeField]
    private Transform retryButton;
    [SerializeField]
    private Sprite[] rankingBackgrounds;

    private RaceOverPlayerResultRankingHandler playerRankObject;
    private int playerRank;

    #region Initialization

    private void Start()
    {
    }

    void Update()
    {
    }

    public void Appear()
    {
        gameObject.SetActive(true);

        // Zero scale hides these until PopInElement tweens them up to full size during the
        // coroutine.
        raceFlags.localScale = Vector3.zero;
        raceOverText.localScale = Vector3.zero;
        retryButton.localScale = Vector3.zero;

        StartCoroutine(AppearRoutine());
    }

    IEnumerator AppearRoutine()
    {
        GameSettings settings = GameManager.Instance.GameSettings;

        float popTime = 0.2F;
        float waitTime = 0.05F;

        PopInElement(raceFlags.gameObject, popTime);
        yield return new WaitForSeconds(waitTime);
        PopInElement(raceOverText.gameObject, popTime);
        yield return new WaitForSeconds(waitTime);

        List<Car> carList = GameManager.Instance.FinalRaceResults;

        // Ranks are zero-based and follow list order, so the first car in the results is rank 0
        // and gets that rank's experience and gems.
        int rank = 0;
        foreach (Car car in carList)
        {
            if (car.IsPlayer)
            {
                playerRankObject = ObjectPooler.Instance.GetPooledObject<RaceOverPlayerResultRankingHandler>();
                playerRankObject.transform.SetParent(rankingLayout, false);
                playerRankObject.Initialize(car.CarDetails, rank, "me", settings.GetExpForRank(rank), settings.GetRubyForRank(rank));
                playerRankObject.transform.localScale = Vector3.zero;
                PopInElement(playerRankObject.gameObject, popTime);
                playerRank = rank;

                playerRankObject.OnRewardedBonus = GiveBonusToPlayer;
            }
            else
            {
                RaceOverResultRankingHandler raceOverResultRankingHandler = ObjectPooler.Instance.GetPooledObject<RaceOverResultRankingHandler>();
                raceOverResultRankingHandler.transform.SetParent(rankingLayout, false);

                raceOverResultRankingHandler.Initialize(
                    car.CarDetails, rank, car.DriverName, settings.GetExpForRank(rank), settings.GetRubyForRank(rank));
                raceOverResultRankingHandler.transform.localScale = Vector3.zero;
                // The sprite index is capped at 3, so ranks 0 to 2 each get their own background
                // and every rank from 3 upward shares the fourth. The array needs an entry for
                // each index that is reached.
                raceOverResultRankingHandler.UpdateBackgroundImage(rankingBackgrounds[Mathf.Min(rank, 3)]);
                PopInElement(raceOverResultRankingHandler.gameObject, popTime);
            }

            rank++;
            yield return new WaitForSeconds(waitTime);
        }

        PopInElement(retryButton.gameObject, popTime);
        yield return new WaitForSeconds(waitTime);
        // Requires the player's car to be in the results, because playerRankObject is only
        // assigned in that branch.
        GiveBonusToPlayer(playerRankObject.rubyPosition);
        playerRankObject.ExpParticleAtExpText();
    }

    void PopInElement(GameObject obj, float time)
    {
        iTween.ScaleTo(obj, iTween.Hash("scale", Vector3.one, "time", time, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// Uses the stored playerRank, so the automatic grant and the ad bonus both give the experience
    /// and gems for the same rank. rubyStartingPos is where the gem animation starts.
    /// </summary>
    void GiveBonusToPlayer(Transform rubyStartingPos)
    {
        CarUserDataManager.Instance.Experience += GameManager.Instance.GameSettings.GetExpForRank(playerRank);

        GameManager.Instance.CurrencyPanel.AddValueWithAnimation(rubyStartingPos, GameManager.Instance.GameSettings.GetRubyForRank(playerRank));
    }

    #endregion

    #region Button Interactions

    public void OnRestartButtonClick()
    {
        GameManager.RestartGame();
    }

    #endregion
}
