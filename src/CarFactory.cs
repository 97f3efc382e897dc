/*
 * Makes the cars of a run from the pool: the player's car alone in solo play, or the player and
 * computer rivals on a start grid in a race. Each car gets its CarSetup, a driver, a race index
 * and a name, and its turns are reported to the RacingManager. In a race it keeps the standings:
 * finished cars in finishing order, then the rest by how far along the roads they are.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

public class CarFactory : MonoSingleton<CarFactory>
{
    [SerializeField] private RoadCreator roadCreator;
    [SerializeField] private RacingPanelHandler racingPanel;
    /// <summary>
    /// Each rival gets its own copy of this template.
    /// </summary>
    [SerializeField] private AIControlInput aiDriverTemplate;
    [SerializeField] private int rivalCount = 5;

    /// <summary>
    /// A car moves sideways by LaneOffset toward its side of the grid, and back by RowSpacing for
    /// each row.
    /// </summary>
    private const float LaneOffset = 0.6f;
    private const float RowSpacing = 1.6f;

    /// <summary>
    /// These are all cars made since the last ClearCars, the player's included.
    /// </summary>
    private readonly List<Car> cars = new List<Car>();
    /// <summary>
    /// Cars are kept here in the order they finished.
    /// </summary>
    private readonly List<Car> finishedCars = new List<Car>();
    private readonly List<string> usedNames = new List<string>();

    private Car playerCar;
    public Car PlayerCar => playerCar;

    public void UpdatePlayerCar()
    {
        // The first call makes the player's car, with race index 0 and an empty name. Later calls
        // only swap the car's setup and refresh the panel if it is showing.
        if (playerCar == null)
        {
            playerCar = CreateCar(ScriptableObject.CreateInstance<PlayerControlInput>(), 0, GetSelectedCarSetup(), string.Empty);
        }
        else
        {
            playerCar.ChangeSelectedCar(GetSelectedCarSetup());
            if (racingPanel.gameObject.activeSelf)
            {
                racingPanel.Initialize(playerCar);
            }
        }
    }

    public void GenerateMultipleCars()
    {
        UpdatePlayerCar();
        for (int i = 1; i <= rivalCount; i++)
        {
            CreateRival(i);
        }
    }

    public IEnumerator CarGenerationRoutine()
    {
        UpdatePlayerCar();
        for (int i = 1; i <= rivalCount; i++)
        {
            // Yielding before each rival spreads their creation over frames, one rival per frame.
            yield return null;
            CreateRival(i);
        }
    }

    public void ClearCars()
    {
        foreach (Car car in cars)
        {
            if (car != null && car.gameObject.activeSelf)
            {
                car.Deactivate();
            }
        }

        cars.Clear();
        finishedCars.Clear();
        usedNames.Clear();
        // With playerCar cleared, the next UpdatePlayerCar makes a new player car.
        playerCar = null;
    }

    public void OnGameStart()
    {
        if (RacingManager.Instance.IsMultiplayer && playerCar != null)
        {
            racingPanel.Initialize(playerCar);
            UpdateRacingStats();
        }
    }

    public void OnRaceFinish()
    {
        foreach (Car car in cars)
        {
            car.FadeOutNameAndPointer();
        }

        racingPanel.HideRacingPanel();
    }

    public IEnumerable<Car> GetCurrentRanking()
    {
        // Cars further along the roads rank higher. Ties go to the car with more road triggers,
        // then to the one with the earlier EnterTime. A car without stats sorts behind every car
        // that has them.
        IEnumerable<Car> running = cars.Where(car => !finishedCars.Contains(car))
            .OrderByDescending(car => car.RacingStats != null ? car.RacingStats.RoadIndex : -1)
            .ThenByDescending(car => car.RacingStats != null ? car.RacingStats.RoadTriggerCount : -1)
            .ThenBy(car => car.RacingStats != null ? car.RacingStats.EnterTime : float.MaxValue);

        // Finished cars stay ahead of every running car, whatever the running cars' progress.
        return finishedCars.Concat(running);
    }

    public void UpdateRacingStats()
    {
        RecordFinishedCars();

        List<Car> ranking = GetCurrentRanking().ToList();
        for (int i = 0; i < ranking.Count; i++)
        {
            // Ranks start at zero, so the leader gets 0.
            ranking[i].CurrentRank = i;
        }

        // The panel is only updated when there are at least three cars.
        if (racingPanel.gameObject.activeSelf && ranking.Count >= 3)
        {
            racingPanel.UpdateRanks(ranking);
        }
    }

    private void RecordFinishedCars()
    {
        // Until a finish road is active, no car can be recorded as finished.
        RoadObject finishRoad = roadCreator.ActiveRoads.FirstOrDefault(road => road.GetRoadType() == RoadTypes.Finish);
        if (finishRoad == null)
        {
            return;
        }

        // Cars are checked in EnterTime order, so cars that pass the finish in the same check are
        // added earliest-entry first. A car has finished once its road index reaches the finish
        // road's RoadCount.
        foreach (Car car in cars.OrderBy(car => car.RacingStats != null ? car.RacingStats.EnterTime : float.MaxValue))
        {
            if (!finishedCars.Contains(car) && car.RacingStats != null && car.RacingStats.RoadIndex >= finishRoad.RoadCount)
            {
                finishedCars.Add(car);
            }
        }
    }

    private void CreateRival(int raceIndex)
    {
        AIControlInput driver = Instantiate(aiDriverTemplate);
        driver.Difficulty = GetRivalDifficulty(raceIndex);

        List<CarSetup> allCars = CarUserDataManager.Instance.carDetails.List;
        // Random.Range with ints excludes the maximum, so any setup can be picked, and rivals may
        // share one.
        CarSetup details = allCars[Random.Range(0, allCars.Count)];

        string driverName = NameHelper.GetNameExcept(usedNames);
        // Kept as the list spells it, since NameHelper changes the case of the name it hands out.
        usedNames.Add(NameHelper.AllNames.First(n => string.Equals(n, driverName, System.StringComparison.OrdinalIgnoreCase)));

        CreateCar(driver, raceIndex, details, driverName);
    }

    private float GetRivalDifficulty(int raceIndex)
    {
        GameSettings settings = GameManager.Instance.GameSettings;
        // InverseLerp clamps to 0..1. For example, with a maximum rank of 10, rank 1 gives 0, rank
        // 10 or higher gives 1, and rank 5.5 would give 0.5.
        float rankT = Mathf.InverseLerp(1, settings.MaximumRankForMaximumDifficulty, CarUserDataManager.Instance.CurrentRank);
        float lower = Mathf.Lerp(settings.MinimumLowerDifficulty, settings.MaximumLowerDifficulty, rankT);
        float higher = Mathf.Lerp(settings.MinimumHigherDifficulty, settings.MaximumHigherDifficulty, rankT);

        // Rival 1 gets the lower bound and the last rival the higher one. With 5 rivals, rival 3
        // gets a spread of 0.5. A single rival sits halfway.
        float spread = rivalCount > 1 ? (raceIndex - 1) / (float)(rivalCount - 1) : 0.5f;
        return Mathf.Lerp(lower, higher, spread);
    }

    private Car CreateCar(BaseControlInput driver, int raceIndex, CarSetup details, string driverName)
    {
        // The pooled car may have been used before, so every per-run property is set again here.
        Car car = ObjectPooler.Instance.GetPooledObject<Car>();
        // The starting tire trail colour is a plain property that no prefab holds.
        car.CurrentTrailColor = GameManager.Instance.GameSettings.TireTrailMin;
        car.ChangeSelectedCar(details);
        car.Driver = driver;
        car.RaceIndex = raceIndex;
        car.DriverName = driverName;
        // The starting rank is the race index and holds until the first UpdateRacingStats.
        car.CurrentRank = raceIndex;
        car.OnTurn += OnCarTurn;

        PlaceOnStartRoad(car, raceIndex);
        car.SetNameAndPointer();

        cars.Add(car);
        return car;
    }

    private void PlaceOnStartRoad(Car car, int raceIndex)
    {
        RoadObject startRoad = roadCreator.InitialRoad;
        // The grid offset is added after ReviveCar, so it shifts the position that ReviveCar
        // leaves.
        car.ReviveCar(startRoad);

        if (RacingManager.Instance.IsMultiplayer)
        {
            // Even indexes go to one side and odd indexes to the other, two cars per row. Index 0
            // is row 0 on the minus side, index 3 is row 1 on the plus side 1.6 back, and index 5
            // is row 2, 3.2 back. Solo play gets no offset.
            float side = raceIndex % 2 == 0 ? -1f : 1f;
            int row = raceIndex / 2;
            Transform road = startRoad.transform;
            car.transform.position += road.right * side * LaneOffset - road.up * row * RowSpacing;
        }
    }

    private void OnCarTurn(Car car, bool isPerfect)
    {
        if (isPerfect)
        {
            RacingManager.Instance.PerfectSuccess(car);
        }
        else
        {
            RacingManager.Instance.PerfectFail(car);
        }
    }

    private CarSetup GetSelectedCarSetup()
    {
        List<CarSetup> allCars = CarUserDataManager.Instance.carDetails.List;
        int selectedId = CarUserDataManager.Instance.SelectedCarId;
        // If the saved id is not in the list, the first car is used. An empty list makes the
        // indexer throw.
        return allCars.FirstOrDefault(car => car.Id == selectedId) ?? allCars[0];
    }
}
