/*
 * Shows a race standings panel: it starts hidden, appears when Initialize gets the player's car,
 * and each UpdateRanks call redraws the top three indicators and the player's position from one
 * ordered sequence.
 */
using RedBlueGames.Tools.TextTyper;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class RacingPanelHandler : GarnoNo.RGMonoBehaviour {

    [SerializeField] private PlayerRankingIndicatorHandler playerIndicator;
    [SerializeField] private RankingIndicatorHandler[] top3Indicators;
    [SerializeField] private Color rivalTextColor, playertextColor;
    [SerializeField] private Sprite rivalBGSprite, playerBGSprite;
    void Start () {
        gameObject.SetActive(false);
    }
    public void Initialize (Car playerCar) {
        gameObject.SetActive(true);
        playerIndicator.SetDetails(playerCar.CarSprite,playerCar.CurrentRank);
    }
    public void UpdateRanks (IEnumerable<Car> orderedCars) {
        IEnumerable<Car> top3 = orderedCars.Take(3);
        Car player = orderedCars.FirstOrDefault((o) => o.IsPlayer);
        // Assumes at least three cars, because ElementAt throws on a shorter sequence.
        for (int i = 0; i < 3; i++) {
            RankingIndicatorHandler indicator = top3Indicators[i];
            Car car = top3.ElementAt(i);
            // The player's own entry gets the player colours and sprite, and "me" in place of a
            // driver name.
            indicator.UpdateRanking(car.IsPlayer ? playertextColor : rivalTextColor, car.IsPlayer ? playerBGSprite : rivalBGSprite, car.CarSprite, car.IsPlayer ? "me" : car.DriverName, car.IsPlayer);
        }
        // The index is zero-based, so the leader passes 0. With no player car, IndexOf(null) gives
        // -1.
        int newRank = orderedCars.ToList().IndexOf(player);
        playerIndicator.UpdateRanking(newRank);
    }
    public void HideRacingPanel () {
        gameObject.SetActive(false);
    }
}
