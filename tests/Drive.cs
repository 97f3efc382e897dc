// A small autopilot that plays like a person: it only touches, holds and lets go of the screen and
// waits, reading the scene to know when. On each turn road it holds round the pin and lets go once
// the car heads out along the road's end.
using System;
using UnityEngine;

public static class Drive
{
    static Car Car => CarFactory.Instance.PlayerCar;

    // The RoadCount of the last turn road driven in this run.
    static int lastTurn;

    // Taps the start menu and waits for the run to begin.
    public static void Start(Play play)
    {
        lastTurn = -1;
        play.Do("press", "wait 0.1", "release");
        WaitUntil(play, () => GameManager.Instance.IsStarted, 5);
    }

    // Drives round the next n turns; false if the car died first.
    public static bool Turns(Play play, int n)
    {
        for (int i = 0; i < n; i++)
        {
            if (!Turn(play, true, true))
            {
                return false;
            }
        }
        return true;
    }

    // Drives round the next turn but lets go early, short of a perfect turn; false if the car died.
    public static bool Sloppy(Play play) => Turn(play, true, false);

    // Lets the car run into the wall of the next turn; true once it is dead.
    public static bool Crash(Play play) => !Turn(play, false, false);

    // Waits for the next turn road; with hold, holds from where the rope is a little longer than
    // the road's radius (the car comes out on the lane's middle), and lets go when the car heads
    // within 14 degrees of the road's end (or, not perfect, a little before the perfect distance
    // from the end) or reaches the next road.
    static bool Turn(Play play, bool hold, bool perfect)
    {
        if (!WaitUntil(play, () => Car.IsDeath || Car.LastEnteredRoad?.Pin != null && Car.LastEnteredRoad.RoadCount > lastTurn, 30) || Car.IsDeath)
        {
            return false;
        }
        var road = Car.LastEnteredRoad;
        lastTurn = road.RoadCount;
        if (!hold)
        {
            WaitUntil(play, () => Car.IsDeath, 10);
            return false;
        }
        Transform pivot = road.GetPivotPoint(), end = road.GetEndPoint();
        float radius = road.GetBaseRadius() * Mathf.Abs(road.transform.localScale.x) + 0.2f;
        WaitUntil(play, () => Car.IsDeath || Car.LastEnteredRoad != road || Vector2.Distance(Car.transform.position, pivot.position) >= radius, 5);
        play.Do("press");
        Transform target = road.GetPerfectPoint();
        float early = road.GetPerfectEndPointDistance() + 0.5f;
        WaitUntil(play, () => Car.IsDeath || Car.LastEnteredRoad != road || (perfect
            ? Vector2.Angle(Car.GetComponent<Rigidbody2D>().velocity, end.up) < 14
            : Vector2.Distance(Car.transform.position, target.position) < early), 20);
        play.Do("release", "wait 0.0167");
        return !Car.IsDeath;
    }

    // Steps frame by frame until done, at most for the given seconds of play.
    static bool WaitUntil(Play play, Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameTime)
        {
            play.Do("wait 0.0167");
        }
        return done();
    }
}
