/*
 * Builds the track as a chain of pooled road pieces, each placed at the previous piece's end point
 * and appended to ActiveRoads. GenerateRoads resets the track and fills it to a pool of at least
 * 20. As cars advance, CheckToCreateNewRoad appends one more road, and in single-player drops the
 * oldest. PickARandomRoad chooses a type under turn-balance counters, and SpawnWithType builds it,
 * numbers turn points, inserts runs of straights for level transitions in single-player and raises
 * OnRoadCreated. In multiplayer, once the race length is passed, three straights and a finish are
 * appended.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class RoadCreator : RGMonoBehaviour
{
    public UnityAction<RoadObject> OnRoadCreated;
    public int SpawnedRoadCount { get; set; }
    public int PointCount { get; set; }
    public RoadObject InitialRoad { get; private set; }
    public List<RoadObject> ActiveRoads { get; set; }
    [SerializeField] HighScoreLine highScoreLine;

    private ReorderableListLevel roadLevels => GameManager.Instance.GameSettings.RoadLevelColors;

    private int raceEndCount => RacingManager.Instance.LengthOfRace;

    private bool hasAddedFinishRoad;
    /// <summary>
    /// Counts used below: 10 roads per level transition, an initial pool of 20, and the level at
    /// which pieces start being scaled down.
    /// </summary>
    private static int ROAD_COUNT_IN_TRANSITION = 10;
    private static int POOL_COUNT = 20;
    private static int SCALE_DOWN_LEVEL = 3;
    private bool isRoadHigh;
    private bool isInTransition;
    private int spawnedAfterTransitionStart;
    private int spawnedAfterTransitionEnd;
    /// <summary>
    /// Set to 1 after any non-straight spawn and lowered by each straight or scaler spawn; while
    /// above 0, the next random pick is forced to be a straight.
    /// </summary>
    private int forceToSpawnStraightCount;
    /// <summary>
    /// reverseTurnCount rises with left turns and turnCount with right turns; IncreaseAddedCount
    /// clamps both to 0..2 so one direction cannot repeat too often.
    /// </summary>
    private int reverseTurnCount;
    private int turnCount;
    private int straightCount;
    private bool canAddBackTurn;
    /// <summary>
    /// End point of the newest piece, where the next piece is placed; null means the next piece
    /// starts at the origin spot.
    /// </summary>
    private Transform lastRoad;
    private bool isScaleDecreased;

    private int currentRoadLevel;
    protected void Awake()
    {
        ActiveRoads = new List<RoadObject>();
    }

    public void GenerateRoads(bool isMultiplayer)
    {
        ClearAllRoads();

        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        SpawnWithType(RoadTypes.Straight);
        // Random.Range(0, 2) yields 0 or 1, so the opening half turn is left or right with even
        // odds.
        SpawnWithType(UnityEngine.Random.Range(0, 2) == 1 ? RoadTypes.RightHalfTurn : RoadTypes.LeftHalfTurn);

        var count = ActiveRoads.Count;
        // With 5 roads already placed this makes 15 random picks; a pick can add more than one
        // road, so the list can exceed 20.
        for (int i = 0; i < POOL_COUNT - count; i++)
        {
            PickARandomRoad();
        }

        // The third straight, the same index RacingManager.StartRace uses for the player.
        InitialRoad = ActiveRoads.ElementAt(2);
    }

    private void ClearAllRoads()
    {
        if (ActiveRoads == null)
            return;

        for (int i = ActiveRoads.Count - 1; i >= 0; i--)
        {
            ActiveRoads.ElementAt(i).Deactivate();
        }

        ActiveRoads.Clear();
        lastRoad = null;
        SpawnedRoadCount = PointCount = currentRoadLevel = spawnedAfterTransitionStart = spawnedAfterTransitionEnd = 0;
        isInTransition = isScaleDecreased = isRoadHigh = hasAddedFinishRoad = false;
    }

    private void SpawnWithType(RoadTypes type)
    {
        RoadObject road;
        // During a transition the requested type is ignored and straights are spawned; the first
        // transition call also spawns one extra straight before the counted one.
        if (isInTransition && spawnedAfterTransitionStart < ROAD_COUNT_IN_TRANSITION)
        {
            // this is because we are always getting the next road so it should be straight always
            if (spawnedAfterTransitionStart == 0) SpawnStraightRoad();
            spawnedAfterTransitionStart++;

            road = SpawnStraightRoad();

            if (spawnedAfterTransitionStart == 1)
            {
                road.IsLevelChangerBegin = true;
            }

            // Counted roads 1 to 8 get AddForce(0) and rubies; the count is 3 plus the level,
            // capped at 6, so level 0 shows 3 and level 3 or higher shows 6.
            if (spawnedAfterTransitionStart < ROAD_COUNT_IN_TRANSITION - 1)
            {
                (road as RoadStraight).AddForce(0);
                road.ShowRubies(Mathf.Min(3 + currentRoadLevel, 6));
            }
        }
        else
        {
            switch (type)
            {
                case RoadTypes.RightHalfTurn:
                    road = SpawnTurnRoad(false);
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.LeftHalfTurn:
                    road = SpawnTurnRoad(true);
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.RightFullTurn:
                    road = SpawnFullTurnRoad(false);
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.LeftFullTurn:
                    road = SpawnFullTurnRoad(true);
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.LeftBackTurn:
                    road = SpawnBackRoad(true);
                    SwitchRoadLevel();
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.RightBackTurn:
                    road = SpawnBackRoad(false);
                    SwitchRoadLevel();
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.ScalerRoad:
                    road = SpawnScalerRoad();
                    forceToSpawnStraightCount = 1;
                    break;
                case RoadTypes.Finish:
                    road = SpawnFinishRoad();
                    break;
                default:
                    road = SpawnStraightRoad();
                    break;
            }
        }

        if (!isInTransition)
        {
            spawnedAfterTransitionEnd++;
        }



        // Outside transitions every non-straight, non-scaler piece gets the next point number. In
        // single-player, point HighScore + 1 carries the high-score line; for example, a high
        // score of 12 puts it on point 13, provided the high score is above the default.
        if (!isInTransition && type != RoadTypes.Straight && type != RoadTypes.ScalerRoad)
        {
            PointCount++;
            road.SetPointIndex(PointCount, roadLevels.List.ElementAt(currentRoadLevel).TextColor);
            if (RacingManager.Instance.IsMultiplayer)
            {
                road.HideIndexPoint();
            }
            else
            {
                if (CarUserDataManager.Instance.HighScore > CarUserDataManager.Instance.DefaultHighscore)
                {
                    if (PointCount == (int)CarUserDataManager.Instance.HighScore + 1)
                    {
                        road.ShowHighScoreLine(highScoreLine);
                    }
                }

                road.ShowIndexPoint();
            }
        }

        if (!RacingManager.Instance.IsMultiplayer)
        {

            // A transition starts once more than 5 roads were spawned since the last one, a next
            // level exists, and PointCount exceeds that level's PointToChange; for example, with
            // PointToChange 10 it starts after point 11. The transition straights begin on the
            // next spawn call.
            if (spawnedAfterTransitionEnd > 5 && !isInTransition)
            {
                if (currentRoadLevel < roadLevels.List.Count - 1)
                {
                    if (PointCount > roadLevels.List.ElementAt(currentRoadLevel + 1).PointToChange)
                    {
                        spawnedAfterTransitionEnd = 0;
                        isInTransition = true;
                        spawnedAfterTransitionStart = 0;
                    }
                }
            }

            // The 7th counted transition road is flagged as the mid point.
            if (spawnedAfterTransitionStart == ROAD_COUNT_IN_TRANSITION - 3)
            {
                road.IsLevelChangerMid = true;
            }

            if (isInTransition)
            {
                // The 10th counted road ends the transition and raises the level. On reaching
                // SCALE_DOWN_LEVEL a scaler road is spawned at once, and its OnRoadCreated fires
                // before this road's own event.
                if (spawnedAfterTransitionStart >= ROAD_COUNT_IN_TRANSITION)
                {
                    road.IsLevelChangerEnd = true;
                    isInTransition = false;
                    currentRoadLevel++;
                    if (currentRoadLevel == SCALE_DOWN_LEVEL)
                    {
                        SpawnWithType(RoadTypes.ScalerRoad);
                    }
                }
            }
        }


        // The counters are updated with the requested type, even when a transition replaced it
        // with a straight.
        IncreaseAddedCount(type);

        OnRoadCreated?.Invoke(road);
    }

    private void PickARandomRoad()
    {
        // Transitions and pending forced straights skip the random choice.
        if (isInTransition || forceToSpawnStraightCount > 0)
        {
            SpawnWithType(RoadTypes.Straight);
            return;
        }

        List<RoadTypes> roadTypes = new List<RoadTypes>();
        if (canAddBackTurn)
        {
            // Back turns are allowed only after a half turn or another back turn, and only in
            // multiplayer after more than 15 spawns or from level 1 on. Even then they are added
            // with a 1-in-3 chance, and each direction only if the opposite-side counter is 0.
            if ((RacingManager.Instance.IsMultiplayer && SpawnedRoadCount > 15) || currentRoadLevel > 0)
            {
                if (UnityEngine.Random.Range(0, 3) == 1)
                {
                    if (reverseTurnCount < 1)
                        roadTypes.Add(RoadTypes.RightBackTurn);

                    if (turnCount < 1)
                        roadTypes.Add(RoadTypes.LeftBackTurn);
                }
            }
        }

        // Half turns stay allowed while their side's counter is below 2, full turns only while it
        // is 0.
        if (reverseTurnCount < 2)
        {
            roadTypes.Add(RoadTypes.LeftHalfTurn);

            if (reverseTurnCount < 1)
                roadTypes.Add(RoadTypes.LeftFullTurn);
        }

        if (turnCount < 2)
        {
            roadTypes.Add(RoadTypes.RightHalfTurn);

            if (turnCount < 1)
                roadTypes.Add(RoadTypes.RightFullTurn);
        }

        // A straight joins the candidates while fewer than 3 straights came in a row, or when no
        // turn is allowed. For example, turnCount 2, reverseTurnCount 0 and straightCount 3 leave
        // only the left half and left full turns.
        if (straightCount < 3 || roadTypes.Count == 0)
            roadTypes.Add(RoadTypes.Straight);

        // All candidates are equally likely.
        var randomType = roadTypes.ElementAt(UnityEngine.Random.Range(0, roadTypes.Count));

        SpawnWithType(randomType);

    }

    private void IncreaseAddedCount(RoadTypes type)
    {
        // A turn raises its own side's counter and lowers the other; full turns count double and
        // block the next back turn. A back turn sets the opposite side's counter to 1 and raises
        // its own.
        switch (type)
        {
            case RoadTypes.RightHalfTurn:
                {
                    canAddBackTurn = true;
                    reverseTurnCount--;
                    straightCount = 0;
                    turnCount++;
                    break;
                }
            case RoadTypes.LeftHalfTurn:
                {
                    canAddBackTurn = true;
                    reverseTurnCount++;
                    straightCount = 0;
                    turnCount--;
                    break;
                }
            case RoadTypes.RightFullTurn:
                {
                    reverseTurnCount -= 2;
                    straightCount = 0;
                    turnCount += 2;
                    canAddBackTurn = false;
                    break;
                }
            case RoadTypes.LeftFullTurn:
                {
                    reverseTurnCount += 2;
                    straightCount = 0;
                    turnCount -= 2;
                    canAddBackTurn = false;
                    break;
                }
            case RoadTypes.LeftBackTurn:
                {
                    canAddBackTurn = true;
                    reverseTurnCount = 1;
                    straightCount = 0;
                    turnCount++;
                    break;
                }
            case RoadTypes.RightBackTurn:
                {
                    canAddBackTurn = true;
                    reverseTurnCount++;
                    straightCount = 0;
                    turnCount = 1;
                    break;
                }
            default: // countLimit Straight
                {
                    straightCount++;

                    // Once more than 3 straights come in a row, each further straight decays both
                    // turn counters by 1.
                    if (straightCount > 3)
                    {
                        reverseTurnCount--;
                        turnCount--;
                    }
                    break;
                }
        }

        reverseTurnCount = Mathf.Min(Mathf.Max(reverseTurnCount, 0), 2);
        turnCount = Mathf.Min(Mathf.Max(turnCount, 0), 2);
    }

    private RoadObject SpawnFinishRoad()
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadFinish>();
        SetupRoad(road);
        return road;
    }

    private RoadObject SpawnStraightRoad()
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadStraight>();
        SetupRoad(road);
        forceToSpawnStraightCount--;
        return road;
    }

    private RoadObject SpawnScalerRoad()
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadScaler>();
        SetupRoad(road);
        forceToSpawnStraightCount--;
        return road;
    }

    private RoadObject SpawnTurnRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadTurn>();
        SetupRoad(road);
        road.SetFlip(isLeft);
        return road;
    }

    private RoadObject SpawnFullTurnRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<FullTurnRoad>();
        SetupRoad(road);
        road.SetFlip(isLeft);
        return road;
    }

    private RoadObject SpawnBackRoad(bool isLeft)
    {
        var road = ObjectPooler.Instance.GetPooledObject<RoadBackTurn>();
        SetupRoad(road);
        road.SetFlip(isLeft);
        return road;
    }
    /// <summary>
    /// Pieces are chained end to start; only the very first piece is placed at (0, -8.5, 0) with
    /// its own rotation.
    /// </summary>
    private void SetupRoad(RoadObject road)
    {
        if (lastRoad != null)
        {
            road.SetPosition(lastRoad.position);
            road.SetRotation(lastRoad.rotation);
        }
        else
        {
            road.SetPosition(new Vector3(0, -8.5f, 0));
        }

        road.transform.SetParent(transform);

        // isRoadHigh flips on each back turn, so the pieces after one are drawn on the other layer
        // and the track can cross over itself.
        if (isRoadHigh)
        {
            road.ChangeSortLayer("OverRoad");
        }
        else
        {
            road.ChangeSortLayer("Road");
        }

        // Every piece spawned after the scaler is scaled down; the scaler itself is not, because
        // the flag is set after this check.
        if (isScaleDecreased)
        {
            road.ScaleDown();
        }

        if (road is RoadScaler)
        {
            isScaleDecreased = true;
        }

        // RoadCount is the piece's index in spawn order since the last reset, not its position in
        // ActiveRoads.
        road.RoadCount = SpawnedRoadCount;

        lastRoad = road.GetEndPoint();
        ActiveRoads.Add(road);
        SpawnedRoadCount++;
    }

    private void SwitchRoadLevel()
    {
        isRoadHigh = !isRoadHigh;
        Debug.Log("Switched");
    }

    public void SwitchToPerfectRoad()
    {
        if (ActiveRoads != null)
        {
            foreach (var road in ActiveRoads)
            {
                road.HandlePerfectRoad();
            }
        }
    }

    public void HideIndexPoints()
    {
        if (ActiveRoads != null)
        {
            foreach (var road in ActiveRoads)
            {
                road.HideIndexPoint();
            }
        }
    }

    public void ShowIndexPoints()
    {
        if (ActiveRoads != null)
        {
            foreach (var road in ActiveRoads)
            {
                road.ShowIndexPoint();
            }
        }
    }

    public void CheckToCreateNewRoad(RoadObject road)
    {
        // A road not in the list gives -1 and causes no spawn.
        var currentIndex = ActiveRoads.IndexOf(road);

        // New road is added once the entered road is within the last 9 entries; for example, with
        // 20 roads this happens from index 11 onward.
        if (currentIndex > ActiveRoads.Count - 10)
        {
            // add new and remove first if it exists

            var firstRoad = ActiveRoads.FirstOrDefault();
            if (firstRoad != null)
            {
                // Only single-player removes the oldest road, so its list length stays fixed;
                // multiplayer keeps every road.
                if (!RacingManager.Instance.IsMultiplayer)
                {
                    ActiveRoads.RemoveAt(0);
                    firstRoad.Deactivate();
                }
                // Once more than LengthOfRace roads have spawned in multiplayer, the finish is
                // added once after three straights, and from then on only straights are added.
                if (SpawnedRoadCount > raceEndCount && RacingManager.Instance.IsMultiplayer)
                {
                    if (!hasAddedFinishRoad)
                    {
                        SpawnWithType(RoadTypes.Straight);
                        SpawnWithType(RoadTypes.Straight);
                        SpawnWithType(RoadTypes.Straight);
                        SpawnWithType(RoadTypes.Finish);
                        hasAddedFinishRoad = true;
                    }
                    else
                    {
                        SpawnWithType(RoadTypes.Straight);
                    }
                }
                else
                {
                    PickARandomRoad();
                }
            }
        }

    }
}
