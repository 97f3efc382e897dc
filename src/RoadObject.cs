/*
 * A pooled road segment that cars drive through. Init clears the level-changer flags, makes a
 * fresh ruby list and cross-fades the perfect and normal sprites by the fever dial. Subclasses
 * place rubies in ShowRubies through SpawnRuby, which parents each pooled ruby to the road and
 * records it. CleanUp deactivates those rubies and restores collider, layer, scale and transform
 * for reuse. A car entering the trigger is forwarded to OnCarEntered. The perfect-zone radii are
 * the base radius plus or minus a settings threshold, scaled by the road's z scale.
 */
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public abstract class RoadObject : PoolableObject {
    public Pin Pin;
    [SerializeField] private Transform EndPoint;
    [SerializeField] private Transform PivotPoint;
    [SerializeField] private List<GameObject> Walls;

    [SerializeField] private List<SpriteRenderer> normalRoads;
    [SerializeField] private List<SpriteRenderer> perfectRoads;
    [SerializeField] private BoxCollider2D enterCollider;

    public UnityAction<RoadObject, Car> OnCarEntered;
    /// <summary>
    /// Stays null until Init runs; CleanUp checks for null, but SpawnRuby adds to it directly, so
    /// Init must come first.
    /// </summary>
    private List<RubyItem> activeRubies;

    public bool IsLevelChangerEnd { get; set; }

    public bool IsLevelChangerMid { get; set; }

    public bool IsLevelChangerBegin { get; set; }

    public int RoadCount { get; set; }

    private void OnDrawGizmos()
    {
        if (PivotPoint != null)
        {
            //INNER PERFECT
            Gizmos.color = Color.blue.ChangeAlpha(0.5f);
            float radius = GetInnerPerfectRadius();
            Gizmos.DrawWireSphere(PivotPoint.position, radius);

            //OUTER PERFECT
            Gizmos.color = Color.red.ChangeAlpha(0.5f);
            float outerRadius = GetOuterPerfectRadius();
            Gizmos.DrawWireSphere(PivotPoint.position, outerRadius);

            //PERFECT ENDPOINT
            Gizmos.color = Color.yellow.ChangeAlpha(0.5f);
            Gizmos.DrawWireSphere(GetPerfectPoint().position, GetPerfectEndPointDistance());
        }
    }
    

    /// <summary>
    /// Undoes per-use changes: it drops every subscriber, re-enables the enter collider, puts the
    /// object back on the Road layer after ChangeSortLayer, and resets the scale after ScaleDown.
    /// </summary>
    public override void CleanUp() {
        OnCarEntered = null;
        enterCollider.enabled = true;
        gameObject.layer = LayerMask.NameToLayer("Road");
        ScaleNormal();
        if (activeRubies != null) {
            foreach (var item in activeRubies) {
                // Only rubies still parented to this road are deactivated, but the whole list is
                // cleared either way.
                if (item.transform.parent == transform) {
                    item.Deactivate();
                }
            }
            activeRubies.Clear();
        }
        SetPosition(Vector3.zero);
        SetRotation(Quaternion.identity);
    }

    public abstract RoadTypes GetRoadType();

    public abstract void ShowRubies(int count);

    public abstract void ShowHighScoreLine(HighScoreLine line);

    public virtual Transform GetEndPoint() {
        return EndPoint;
    }

    public virtual Transform GetPerfectPoint() {
        return EndPoint;
    }

    public Transform GetPivotPoint() {
        return PivotPoint;
    }


    /// <summary>
    /// Roads that keep this zero get a negative inner perfect radius.
    /// </summary>
    public virtual float GetBaseRadius() {
        return 0;
    }

    public virtual void ScaleDown() {
        gameObject.transform.localScale = Vector3.one * 0.75f;
    }

    public virtual void ScaleNormal() {
        gameObject.transform.localScale = Vector3.one;
    }

    public float GetInnerPerfectRadius() {
        // Uses z scale because ScaleDown sets a uniform scale and SetFlip negates only x, so z
        // keeps the positive magnitude. Example with base 4.575 and a threshold of 0.5: inner
        // radius is 4.075 at scale 1 and about 3.06 after ScaleDown.
        var dist = GetBaseRadius() - GameManager.Instance.GameSettings.PerfectDistanceThreshold;
        return dist * transform.localScale.z;
    }

    public float GetOuterPerfectRadius() {
        var dist = GetBaseRadius() + GameManager.Instance.GameSettings.PerfectDistanceThreshold;
        return dist * transform.localScale.z;
    }

    public float GetPerfectEndPointDistance() {
        return GameManager.Instance.GameSettings.PerfectEndPointDistance * transform.localScale.z;
    }


    public virtual void SetPointIndex(int index, Color textColor) {
        
    }

    public virtual void ShowIndexPoint() {
        
    }

    public virtual void HideIndexPoint() {
        
    }

    public override void Init() {
        IsLevelChangerEnd = false;
        IsLevelChangerBegin = false;
        IsLevelChangerMid = false;
        activeRubies = new List<RubyItem>();
        HandlePerfectRoad();
    }

    public virtual void HandlePerfectRoad() {
        // Perfect sprites take the fever dial as alpha and normal sprites take one minus it. A
        // dial of 0.3 gives 0.3 and 0.7. Renderers at or below 0.01 alpha are switched off.
        foreach (var road in perfectRoads) {
            road.color = road.color.ChangeAlpha(RacingManager.Instance.FeverDial);
            road.enabled = road.color.a > 0.01f;
        }
        foreach (var road in normalRoads) {
            road.color = road.color.ChangeAlpha(1 - RacingManager.Instance.FeverDial);
            road.enabled = road.color.a > 0.01f;
        }
    }

    public virtual void SetPosition(Vector3 position) {
        transform.position = position;
    }

    public virtual void SetRotation(Quaternion quaternion) {
        transform.rotation = quaternion;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(other.gameObject.CompareTag("Car")) {
            // Only Car-tagged colliders report; the Car passed on comes from GetComponent on that
            // collider's object.
            OnCarEntered?.Invoke(this, other.GetComponent<Car>());
        }
    }

    /// <summary>
    /// The pin is optional; with none assigned, activate and deactivate do nothing.
    /// </summary>
    public void ActivatePin() {
        if (Pin == null) {
            return;
        }

        Pin.Enable();
    }

    public void DeactivatePin() {
        if (Pin == null) {
            return;
        }

        this.Pin.Disable();
    }
    

    public RubyItem SpawnRuby(Vector3 position) {
        var ruby = ObjectPooler.Instance.GetPooledObject<RubyItem>();
        // The position is set after parenting, so it is in road space and follows the road's
        // rotation, scale and flip. World rotation is then reset so the ruby stays upright.
        ruby.transform.SetParent(transform);
        ruby.transform.localPosition = position;
        ruby.transform.rotation = Quaternion.identity;
        activeRubies.Add(ruby);
        return ruby;
    }


    Vector3 RandomPointInBox(Vector2 center, Vector2 size) {
        return center + new Vector2(
            (Random.value - 0.5f) * size.x,
            (Random.value) * size.y
        );
    }

    public virtual void ChangeSortLayer(string sortingLayer) {
        foreach (var road in perfectRoads) {
            road.sortingLayerName = sortingLayer;
        }

        foreach (var road in normalRoads) {
            road.sortingLayerName = sortingLayer;
        }

        // The same name sets both the sorting layer and the physics layer, so it must exist as
        // both.
        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
    }

    public string GetSortingLayerName()
    {
        return spriteRenderer.sortingLayerName;
    }
}
