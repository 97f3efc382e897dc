/*
 * Runs a race: at Start it has the road creator build the track and then spawns cars, and from
 * then on it reacts to each car entering a road. On entry it advances the car's pin, runs
 * level-change transitions in single-player or stops cars at the finish in multiplayer, and asks
 * the road creator to extend the track. It also tracks perfect hits and fever mode, tweening
 * feverDial between 0 and 1 to blend the player's trail colour and length. Awake reads the saved
 * multiplayer flag and subscribes to road creation before Start generates roads, so every created
 * road gets a car-entered handler.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Haptic = GarnoNo.Haptic;

public class RacingManager : MonoSingleton<RacingManager>
{
    [SerializeField] private RoadCreator roadCreator;
    [SerializeField] private LevelChangerUIHandler levelUIHandler;
    [SerializeField] private PerfectText perfectText;
    public Car PlayerCar => CarFactory.Instance.PlayerCar;
    public int LengthOfRace
    {
        get
        {
            // The rank is capped at the maximum, so the result runs from 25 at rank 0 to 75 at or
            // above the maximum rank; for example, maxRank 10 and rank 4 give 25 + (int)(4 * 50 /
            // 10) = 45.
            int maxRank = GameManager.Instance.GameSettings.MaximumRankForMaximumDifficulty;
            int rank = Mathf.Min(maxRank, CarUserDataManager.Instance.CurrentRank);
            return 25 + (int)(rank * 50f / maxRank);
        }
    }

    /// <summary>
    /// Aliases the creator's live list, so indices seen here shift whenever the creator removes its
    /// first road.
    /// </summary>
    private List<RoadObject> activeRoads => roadCreator.ActiveRoads;

    /// <summary>
    /// 0 is normal driving and 1 is full fever. Only the tween callback OnFeverDialChange writes
    /// it, so it always holds the latest tweened value.
    /// </summary>
    [SerializeField, ReadOnly] float feverDial;

    private bool isMultiplayer;
    public bool IsMultiplayer
    {
        get => isMultiplayer;
        set 
        { 
            isMultiplayer = value;
            // Awake reads this key back, so the chosen mode survives a restart.
            PlayerPrefs.SetInt("MultiplayerConfigKey", isMultiplayer ? 1 : 0);
            // Existing cars are cleared before either branch rebuilds them for the new mode.
            CarFactory.Instance.ClearCars();

            if (IsMultiplayer)
            {
                // Rank 1 maps to colour level 0 and the value wraps by the number of level
                // colours; for example, rank 7 with 5 colours gives 6 % 5 = 1.
                levelUIHandler.CurrentColorLevel = (CarUserDataManager.Instance.CurrentRank - 1) % GameManager.Instance.GameSettings.RoadLevelColors.List.Count;
                levelUIHandler.SetBackgroundColor();
                StartCoroutine(CarFactory.Instance.CarGenerationRoutine());
                roadCreator.HideIndexPoints();
            }
            else
            {
                levelUIHandler.CurrentColorLevel = 0;
                levelUIHandler.SetBackgroundColor();
                CarFactory.Instance.UpdatePlayerCar();
                roadCreator.ShowIndexPoints();
            }
        }
    }

    public bool AnyPerfectSuccess;
    public bool AnyPerfectFailed;
    public bool IsFeverMode { get; set; }

    private void Awake()
    {
        // Writes the field directly rather than the setter, so loading the mode clears and spawns
        // no cars.
        isMultiplayer = PlayerPrefs.GetInt("MultiplayerConfigKey", 0) == 1;

        levelUIHandler.SetBackgroundColor();
        roadCreator.OnRoadCreated += OnRoadCreated;
    }

    private void Start()
    {
        // Roads must exist before cars, because StartRace and pin updates index into the active
        // road list.
        roadCreator.GenerateRoads(IsMultiplayer);

        if (IsMultiplayer)
        {
            levelUIHandler.CurrentColorLevel = (CarUserDataManager.Instance.CurrentRank - 1) % GameManager.Instance.GameSettings.RoadLevelColors.List.Count;
            levelUIHandler.SetBackgroundColor();
            CarFactory.Instance.GenerateMultipleCars();
        }
        else
        {
            CarFactory.Instance.UpdatePlayerCar();
        }

    }

    public void StartRace()
    {
        // Index 2 is the third straight from GenerateRoads, the same road the creator stores as
        // InitialRoad.
        PlayerCar.LastEnteredRoad = activeRoads.ElementAt(2);
        UpdateActivePin(PlayerCar);
    }

    private void OnRoadCreated(RoadObject createdRoad)
    {
        // Each road is hooked as soon as it is created, so entry events work for roads added
        // mid-race too.
        createdRoad.OnCarEntered += OnCarEnteredToRoad;
    }

    private void OnCarEnteredToRoad(RoadObject road, Car car)
    {
        // player bind
        car.LastEnteredRoad = road;

        // LastEnteredRoad is set above before branching, so UpdateActivePin measures from the road
        // just entered.
        if (IsMultiplayer)
        {
            CarEnteredInMultiplayerMode(road, car);
        }
        else
        {
            CarEnteredInSingleMode(road, car);
        }


    }

    private void CarEnteredInMultiplayerMode(RoadObject road, Car car)
    {
        // Any car reaching the finish stops, but only the player's arrival plays confetti and the
        // end sound.
        if (road.GetRoadType() == RoadTypes.Finish)
        {
            car.StopCar();

            if (car.IsPlayer)
            {
                RoadFinish finish = road as RoadFinish;
                finish.PlayConfetti();
            }
        }
        // The pin is only moved when the car has no rope attached, or when its current pin is on a
        // back turn.
        if (!car.HasActiveRopeConnection || car.LastPinRoad is RoadBackTurn)
        {
            UpdateActivePin(car);
        }

        // This may append a new road, and in single-player it may drop the oldest one.
        roadCreator.CheckToCreateNewRoad(road);
    }

    private void CarEnteredInSingleMode(RoadObject road, Car car)
    {
        // The creator flags these roads during a level transition; begin, mid and end arrive in
        // that order as the car drives through.
        if (road.IsLevelChangerBegin)
        {
            car.TransitionStart(road);
            levelUIHandler.TransitionStart(road);
        }
        else if (road.IsLevelChangerMid)
        {
            levelUIHandler.TransitionMid();
            car.TransitionMid();
        }
        else if (road.IsLevelChangerEnd)
        {
            car.TransitionEnd();
            levelUIHandler.TransitionEnd();
        }

        // Same pin rule as multiplayer: re-pin when no rope is attached or the current pin sits on
        // a back turn.
        if (!car.HasActiveRopeConnection || car.LastPinRoad is RoadBackTurn)
        {
            UpdateActivePin(car);
        }

        roadCreator.CheckToCreateNewRoad(road);
    }

    public void HandlePerfectRoads()
    {
        if (activeRoads != null)
        {
            foreach (var road in activeRoads)
            {
                road.HandlePerfectRoad();
            }
        }
    }

    public void UpdateActivePin(Car car)
    {
        // IndexOf gives -1 for a null road or one the creator has already removed, so a pin whose
        // road was dropped counts as behind the car.
        int currentIndex = activeRoads.IndexOf(car.LastEnteredRoad);
        int lastPinIndex = activeRoads.IndexOf(car.LastPinRoad);

        // if I give car to target directly, it has some parameters to take
        if (lastPinIndex < currentIndex)
        {
            car.PinChanged();

            if (lastPinIndex > -1)
            {
                if (car.IsPlayer)
                {
                    car.LastPinRoad.DeactivatePin();
                }

                car.LastPinRoad = null;
            }

            // make the last pinned null if it is not enter road, because there could be not a pin not upgraded yet
            for (int i = currentIndex; i < Mathf.Min(currentIndex + 2, activeRoads.Count); i++)
            {
                var road = activeRoads.ElementAt(i);
                if (road.Pin != null)
                {
                    if (car.IsPlayer)
                    {
                        // Only the player's pin is shown; AI cars track their pin road without any
                        // visuals.
                        road.ActivatePin();
                    }

                    car.LastPinRoad = road;
                    break;
                }

            }
        }

    }

    /// <summary>
    /// The search starts at currentRoad itself, so a straight currentRoad is returned as is; if no
    /// straight follows, currentRoad is returned.
    /// </summary>
    public RoadObject GetNextStraightRoad(RoadObject currentRoad)
    {
        RoadObject newStraightRoad = currentRoad;
        var index = activeRoads.IndexOf(currentRoad);
        for (int i = index; i < activeRoads.Count; i++)
        {
            var road = activeRoads[i];
            if (road != null && road.GetRoadType() == RoadTypes.Straight)
            {
                newStraightRoad = road;
                break;
            }
        }

        return newStraightRoad;
    }

    public float FeverDial => feverDial;

    public void PerfectSuccess(Car car)
    {
        if (car.IsPlayer)
        {
            // The score is reported only on the first perfect of the race, marking what was
            // reached before any perfect.
            if (!AnyPerfectSuccess)
            {
                MissionsManager.Instance.EventReport(MissionsType.ReachScoreWOPerfects, GameManager.Instance.Score);
            }

            AnyPerfectSuccess = true;

            MissionsManager.Instance.EventReport(MissionsType.TotalPerfects, 1);

            // The consecutive-initial count only grows until the player's first perfect fail.
            if (!AnyPerfectFailed)
            {
                MissionsManager.Instance.EventReport(MissionsType.ConsecInitialPerfects, 1);
            }

            perfectText.ShowRoutine();

            // Haptic strength follows the streak as it stands before car.OnPerfect: 0 gives light,
            // 1 medium, 2 success and starts fever, and 3 or more gives heavy.
            if (car.PerfectStreak < 3)
            {
                if (car.PerfectStreak == 2)
                {
                    FeverStart(car);
                    Haptic.RubyHapticManager.Haptic(Haptic.HapticTypes.Success);
                }
                else if (car.PerfectStreak == 1)
                {
                    Haptic.RubyHapticManager.Haptic(Haptic.HapticTypes.MediumImpact);
                }
                else
                {
                    Haptic.RubyHapticManager.Haptic(Haptic.HapticTypes.LightImpact);
                }
            }
            else
            {
                Haptic.RubyHapticManager.Haptic(Haptic.HapticTypes.HeavyImpact);
            }

        }

        car.OnPerfect();


        if (car.IsPlayer)
        {
            // Reported after car.OnPerfect, so it sees the streak as OnPerfect leaves it.
            MissionsManager.Instance.EventReport(MissionsType.MaxConsecPerfectCount, car.PerfectStreak);
        }
    }

    public void PerfectFail(Car car)
    {
        if (car.IsPlayer)
        {
            AnyPerfectFailed = true;

            // Fever ends only on a player fail during fever; any car's streak is reset below.
            if (IsFeverMode)
            {
                FeverEnd(car);
            }
        }
        car.PerfectStreak = 0;
    }

    private void FeverStart(Car car)
    {
        MissionsManager.Instance.EventReport(MissionsType.TimesEnteredFever, 1);
        IsFeverMode = true;

        // The tween is named so that FeverEnd can stop it. It starts from the current dial, so the
        // value does not jump, and iTween sends each value to OnFeverDialChange by name.
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "FeverStart",
            "from", feverDial,
            "to", 1f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutCirc,
            "onupdate", "OnFeverDialChange",
            "oncomplete", "OnFeverDialComplete"
            ));

        PlayerCar.UpdateCarTrailColor(levelUIHandler.GetCurrentLevelColor());

        car.SetPerfectCar();
    }

    private void FeverEnd(Car car)
    {
        // Stopping the start tween keeps both tweens from writing feverDial at the same time.
        iTween.StopByName(gameObject, "FeverStart");
        IsFeverMode = false;

        // No oncomplete is given here, so the end of the fever tween triggers nothing further.
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "FeverEnd",
            "from", feverDial,
            "to", 0f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutCirc,
            "onupdate", "OnFeverDialChange"
            ));

        car.SetNormalCar();
    }

    private void OnFeverDialChange(float val)
    {
        feverDial = val;
        // At val 0 the trail uses TireTrailMin and at 1 the current level colour; 0.5 is halfway
        // between. The trail length below follows the same blend between CarTrailMin and
        // CarTrailMax.
        var color = Color.Lerp(GameManager.Instance.GameSettings.TireTrailMin, levelUIHandler.GetCurrentLevelColor(), val);

        PlayerCar.CurrentTrailColor = color;
        PlayerCar.UpdateTireTrailColors(color);


        var length = Mathf.Lerp(GameManager.Instance.GameSettings.CarTrailMin, GameManager.Instance.GameSettings.CarTrailMax, val);
        PlayerCar.UpdateCarTrailLength(length);

        HandlePerfectRoads();
        levelUIHandler.SetBackgroundColor();
    }


    /// <summary>
    /// Applies the same colour and length blend at the stored feverDial without a tween, then sets
    /// the car trail to the full level colour, which the tween callback does not do.
    /// </summary>
    public void UpdateFeverValues()
    {

        var color = Color.Lerp(GameManager.Instance.GameSettings.TireTrailMin, levelUIHandler.GetCurrentLevelColor(), feverDial);

        PlayerCar.CurrentTrailColor = color;
        PlayerCar.UpdateTireTrailColors(color);


        var length = Mathf.Lerp(GameManager.Instance.GameSettings.CarTrailMin, GameManager.Instance.GameSettings.CarTrailMax, feverDial);
        PlayerCar.UpdateCarTrailLength(length);

        HandlePerfectRoads();
        PlayerCar.UpdateCarTrailColor(levelUIHandler.GetCurrentLevelColor());
    }
}
