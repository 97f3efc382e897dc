/*
 * Computer-driven input that sets IsFlinging on each Drive call, either on a fixed press/release
 * rhythm or, when IsSmart, through a four-state machine. The smart path waits out a cooldown and
 * then arms a fling once the car reports a fling guide. It presses after a random delay, holds
 * through the drift until a release guide is seen, and then lets go after another random delay.
 * Difficulty scales both delays, and each state resets the shared timer field as it hands over to
 * the next.
 */
using UnityEngine;
using GarnoNo;

public class AIControlInput : BaseControlInput
{
    public bool IsSmart;
    public bool IsAffectedByEarlyReleases;

    [Header("Smart AI Controls")]
    [Range(0, 1)]
    public float Difficulty;

    public enum AIStates
    {
        Driving,
        Flinging,
        Drifting,
        Releasing
    }
    /// <summary>
    /// Advanced only by the smart path, in the order Driving, Flinging, Drifting, Releasing and
    /// back to Driving.
    /// </summary>
    [SerializeField, ReadOnly] private AIStates currentState;
    [SerializeField] private float minWaitRelease;
    [SerializeField] private float minWaitFling;

    private float timer;
    /// <summary>
    /// Set on entry to Flinging or Releasing so that the next handler rolls its random delay once
    /// and zeroes timer.
    /// </summary>
    private bool stateStart;
    private float releaseWaitTime;
    /// <summary>
    /// Cleared after each release. It chooses which release guide ends the drift and flips how
    /// Difficulty weights the release delay.
    /// </summary>
    private bool isEarlyReleasing;

    [Header("Idiot AI Controls")]
    public float WaitTime = 0.1f;
    public float PressTime = 0.1f;
    [SerializeField] private float maxWaitRelease = 0.5f;
    [SerializeField] private float maxWaitFling = 0.2f;

    /// <summary>
    /// Makes the first fling of this instance use only a tenth of the rolled delay.
    /// </summary>
    private bool isFirstFling = true;
    /// <summary>
    /// Seconds spent in Driving before fling guides are checked. Because timer is zeroed on every
    /// release, the cooldown restarts each cycle.
    /// </summary>
    private float flingCooldown = 0.5f;

    public override bool IsPlayer
    {
        get
        {
            return false;
        }
    }

    public override void Drive(Car car)
    {
        if (IsSmart)
        {
            SmartAI(car);
        }
        else
        {
            IdiotAI();
        }
    }

    /// <summary>
    /// Example with WaitTime 0.1 and PressTime 0.1: the cycle is 0.2s, so at timer 0.35 the
    /// remainder is 0.15, which is past WaitTime, and the button is held.
    /// </summary>
    private void IdiotAI()
    {
        timer += TimeManager.DeltaTime;
        float cycleMod = Mathf.Repeat(timer, WaitTime + PressTime);
        if (cycleMod < WaitTime)
        {
            IsFlinging = false;
        }
        else
        {
            IsFlinging = true;
        }
    }

    private void SmartAI(Car car)
    {
        switch (currentState)
        {
            case AIStates.Driving:
                DetectFlingGuide(car);
                break;
            case AIStates.Flinging:
                DetectFlingTime(car);
                break;
            case AIStates.Drifting:
                DetectReleaseGuide(car);
                break;
            case AIStates.Releasing:
                DetectReleasingTime(car);
                break;
            default:
                break;
        }
    }

    void DetectTurningPoint(Car car)
    {
        Vector3 startingPoint = Vector3.zero;
        if (car.DriftStartPoint(out startingPoint))
        {
            if (Vector3.Distance(startingPoint, car.transform.position) < 2f)
            {
                currentState = AIStates.Flinging;
                isEarlyReleasing = IsAffectedByEarlyReleases ? (UnityEngine.Random.value < 0.5f) : false;
                stateStart = true;
            }
            else
            {
                IsFlinging = false;
            }
        }
        else
        {
            IsFlinging = false;
        }
    }

    void DetectFlingGuide(Car car)
    {
        if (timer < flingCooldown)
        {
            timer += TimeManager.DeltaTime;
            IsFlinging = false;
        }
        else if (car.DetectAIFlingGuide())
        {
            currentState = AIStates.Flinging;
            IsFlinging = false;
            stateStart = true;
        }
        else
        {
            IsFlinging = false;
        }
    }

    /// <summary>
    /// Keeps the button held on every frame of the drift; only a detected guide moves the state on
    /// to Releasing.
    /// </summary>
    private void DetectReleaseGuide(Car car)
    {
        bool isCorrect = isEarlyReleasing ? car.DetectAIEarlyReleaseGuide() : car.DetectAIReleaseGuide();
        if (isCorrect)
        {
            currentState = AIStates.Releasing;
            IsFlinging = true;
            stateStart = true;
        }
        else
        {
            IsFlinging = true;
        }
    }

    void DetectFlingTime(Car car)
    {
        if (stateStart)
        {
            stateStart = false;
            timer = 0;

            // Higher Difficulty moves the cap toward minWaitFling. For example, maxWaitFling 0.2,
            // minWaitFling 0 and Difficulty 0.75 give a cap of 0.05s, and a random draw of 0.5
            // makes releaseWaitTime 0.025s.
            float intendedWaitTime = Mathf.Lerp(maxWaitFling, minWaitFling, Difficulty);
            releaseWaitTime = Mathf.Lerp(0, intendedWaitTime, UnityEngine.Random.value);
            if (isFirstFling)
            {
                releaseWaitTime *= 0.1f;
                isFirstFling = false;
            }
        }

        timer += TimeManager.DeltaTime;
        if (timer >= releaseWaitTime)
        {
            timer = 0;
            // The press is issued only after the delay, and the state switches to Drifting in the
            // same frame.
            IsFlinging = true;
            currentState = AIStates.Drifting;
        }
    }

    void DetectReleasingPoint(Car car)
    {
        if (stateStart)
        {
            stateStart = false;
            timer = 0;
        }

        Vector3 crossPoint = Vector3.zero;
        if (car.DriftEndPoint(out crossPoint))
        {
            if (Vector3.Distance(crossPoint, car.transform.position) < 2f)
            {
                IsFlinging = true;
                currentState = AIStates.Releasing;
                stateStart = true;
                timer = 0;
            }
            else
            {
                IsFlinging = true;
            }
        }
        else
        {
            IsFlinging = true;
        }
    }

    void DetectReleasingTime(Car car)
    {
        if (stateStart)
        {
            stateStart = false;
            timer = 0;

            // With isEarlyReleasing the weight is Difficulty, otherwise it is 1 - Difficulty. For
            // example, a normal release with max 0.5, min 0.1 and Difficulty 0.8 gives 0.5 - 0.4 *
            // 0.2 = 0.42.
            float intendedWaitTime = Mathf.Lerp(maxWaitRelease, minWaitRelease, isEarlyReleasing ? Difficulty : 1 - Difficulty);
            releaseWaitTime = Mathf.Lerp(0, intendedWaitTime, UnityEngine.Random.value);
        }

        timer += TimeManager.DeltaTime;
        if (timer >= releaseWaitTime)
        {
            // Zeroing timer starts the Driving cooldown fresh, and clearing isEarlyReleasing makes
            // the next drift a normal one.
            timer = 0;
            IsFlinging = false;
            currentState = AIStates.Driving;
            isEarlyReleasing = false;
        }
    }

}
