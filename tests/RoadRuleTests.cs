// The rules the solo run rests on: which roads the RoadCreator may lay next, and which pin the
// RacingManager lights for the car.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoadRuleTests
{
    // One laid road as it was when it joined the track.
    record Road(RoadTypes Type, bool Scaler, float Scale, bool Begin, bool Mid, bool End, bool Force, int Rubies, int Point);

    // The solo track of a fresh scene, laid further road by road as a car's progress would ask.
    static List<Road> Track(int count)
    {
        var creator = Object.FindObjectOfType<RoadCreator>();
        var seen = new SortedDictionary<int, Road>();
        while (seen.Count < count)
        {
            foreach (var road in creator.ActiveRoads.Where(r => !seen.ContainsKey(r.RoadCount)))
            {
                seen[road.RoadCount] = new Road(road.GetRoadType(), road is RoadScaler, road.transform.localScale.y,
                    road.IsLevelChangerBegin, road.IsLevelChangerMid, road.IsLevelChangerEnd,
                    road is RoadStraight straight && straight.HasForce, road.GetComponentsInChildren<RubyItem>().Length,
                    road.GetComponentInChildren<PointIndexText>()?.Index ?? 0);
            }
            creator.CheckToCreateNewRoad(creator.ActiveRoads.Last());
        }
        return seen.Values.ToList();
    }

    static bool IsTurn(Road road) => road.Type != RoadTypes.Straight;

    static int Right(Road road) => road.Type switch
    {
        RoadTypes.RightHalfTurn => 1, RoadTypes.RightFullTurn => 2,
        RoadTypes.LeftHalfTurn => -1, RoadTypes.LeftFullTurn => -2, _ => 0,
    };

    [Fact]
    public void EachTurnIsFollowedByAStraightAndNoWayTurnsMoreThanHalfRoundUnbroken()
    {
        using var play = new Play().Start();
        var track = Track(400);

        for (int i = 0; i + 1 < track.Count; i++)
        {
            if (IsTurn(track[i]))
            {
                Assert.Equal(RoadTypes.Straight, track[i + 1].Type);
            }
        }
        // Half turns count one, full turns two, the same way; a turn the other way, a back turn or
        // four straights in a row break the count.
        int right = 0, left = 0, straights = 0;
        foreach (var road in track)
        {
            int turn = Right(road);
            straights = IsTurn(road) ? 0 : straights + 1;
            if (turn > 0) { right += turn; left = 0; }
            if (turn < 0) { left -= turn; right = 0; }
            if (straights >= 4 || road.Type is RoadTypes.LeftBackTurn or RoadTypes.RightBackTurn) right = left = 0;
            Assert.InRange(right, 0, 2);
            Assert.InRange(left, 0, 2);
        }
    }

    [Fact]
    public void EachLevelThresholdBringsABoostCorridorAndLevelThreeScalesTheRoadsDown()
    {
        using var play = new Play().Start();
        var levels = GameManager.Instance.GameSettings.RoadLevelColors.List;
        var track = Track(260);

        var begins = Enumerable.Range(0, track.Count - 10).Where(i => track[i].Begin).ToList();
        Assert.Equal(3, begins.Count);
        for (int level = 0; level < begins.Count; level++)
        {
            int begin = begins[level];
            // Ten straights, begun on the road before with one more; boost and rubies on the first eight.
            var corridor = track.Skip(begin).Take(10).ToList();
            Assert.All(corridor, r => Assert.Equal(RoadTypes.Straight, r.Type));
            Assert.All(corridor.Take(8), r => Assert.True(r.Force));
            Assert.All(corridor.Take(8), r => Assert.Equal(Mathf.Min(3 + level, 6), r.Rubies));
            Assert.True(corridor[6].Mid);
            Assert.True(corridor[9].End);
            // It comes right after the first turn numbered past the next level's threshold.
            Assert.Equal(levels[level + 1].PointToChange + 1, track.Take(begin).Max(r => r.Point));
        }

        int scaler = track.FindIndex(r => r.Scaler);
        Assert.Equal(begins[2] + 10, scaler);
        Assert.All(track.Take(scaler + 1), r => Assert.Equal(1f, r.Scale));
        Assert.All(track.Skip(scaler + 1), r => Assert.Equal(0.75f, r.Scale));
    }

    [Fact]
    public void ThePinLightsForTheTurnOnTheCarsRoadOrTheNextOne()
    {
        using var play = Play.FirstStart();
        var roads = Object.FindObjectOfType<RoadCreator>().ActiveRoads;
        var car = CarFactory.Instance.PlayerCar;
        var firstTurn = roads[4];
        Assert.NotNull(firstTurn.Pin);

        // The car starts on road 2: the turn is two roads ahead, so no pin yet.
        Drive.Start(play);
        Assert.Null(car.LastPinRoad);

        for (int frame = 0; frame < 300 && car.LastEnteredRoad != roads[3]; frame++) play.Do("wait 0.0167");
        play.Do("wait 0.2");
        Assert.Same(firstTurn, car.LastPinRoad);
        Assert.Equal(Color.white, firstTurn.Pin.GetComponent<SpriteRenderer>().color);

        Assert.True(Drive.Turns(play, 1));
        play.Do("wait 0.5");
        Assert.NotSame(firstTurn, car.LastPinRoad);
        Assert.NotEqual(Color.white, firstTurn.Pin.GetComponent<SpriteRenderer>().color);
    }
}
