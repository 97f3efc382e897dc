// The pooled prefabs as their files held them: roads with their geometry (walls, pins, index points,
// AI guides), the car, rubies, joints, trails, sounds and the pooled UI rows. Missing art is a blank sprite.
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.RubyFlow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    // A straight road's length; the lane's half width; a wall's thickness.
    const float Length = 4.25f;
    const float Half = 1.2f;
    const float Thick = 0.2f;
    // The loop's exit is this much wider each side: a car let go near the loop's end swings out before it straightens.
    const float ExitSlack = 0.5f;

    public static List<PoolableObject> Templates(SceneWiring w)
    {
        var templates = new List<PoolableObject>
        {
            Straight<RoadStraight>("RoadStraight"), Straight<RoadScaler>("RoadScaler"), Straight<RoadFinish>("RoadFinish"),
            HalfTurn(), FullTurn(), BackTurn(),
            Car(w), RubyItem(), PinJoint(), WheelTrail(), SoundObject(),
            Ui<Ruby>(w, "Ruby", typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(Image)),
            Ui<UIRubyPiece>(w, "UIRubyPiece", typeof(Image), typeof(Rigidbody2D)),
            MissionButton(w),
            Ranking<RaceOverResultRankingHandler>(w, "RaceOverResultRanking"),
            Ranking<RaceOverPlayerResultRankingHandler>(w, "RaceOverPlayerResultRanking"),
        };
        foreach (var template in templates)
        {
            Object.MakePrefab(template.gameObject);
        }
        return templates;
    }

    // ---- Roads: the root is the start, heading along local up; EndPoint is the next road's start.

    static T Road<T>(string name) where T : RoadObject
    {
        var go = new GameObject(name) { tag = "Road", layer = LayerMask.NameToLayer("Road") };
        var sprite = go.AddComponent<SpriteRenderer>();
        sprite.sprite = new Sprite(name);
        var road = go.AddComponent<T>();
        var enter = go.AddComponent<BoxCollider2D>();
        enter.isTrigger = true;
        enter.size = new Vector2(2 * Half, 0.5f);
        enter.offset = new Vector2(0, 0.25f);
        SceneWiring.Set(road, "enterCollider", enter);
        SceneWiring.Set(road, "Walls", new List<GameObject>());
        SceneWiring.Set(road, "normalRoads", new List<SpriteRenderer> { sprite });
        SceneWiring.Set(road, "perfectRoads", new List<SpriteRenderer> { Art("PerfectRoad", go.transform, Vector2.zero) });
        return road;
    }

    static Transform Point(string name, Transform parent, Vector2 position, float rotation)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = position;
        t.localRotation = Quaternion.Euler(0, 0, rotation);
        return t;
    }

    static SpriteRenderer Art(string name, Transform parent, Vector2 position)
    {
        var sprite = Point(name, parent, position, 0).gameObject.AddComponent<SpriteRenderer>();
        sprite.sprite = new Sprite(name);
        return sprite;
    }

    static void EndPoint(RoadObject road, Vector2 position, float rotation)
    {
        SceneWiring.Set(road, "EndPoint", Point("EndPoint", road.transform, position, rotation));
    }

    // A wall along a straight edge from a to b.
    static void Wall(RoadObject road, Vector2 a, Vector2 b)
    {
        Vector2 d = b - a;
        var t = Point("RoadWall", road.transform, (a + b) / 2, Mathf.Atan2(-d.x, d.y) * Mathf.Rad2Deg);
        var box = t.gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(Thick, d.magnitude);
        Tag(road, box);
    }

    // A wall along an arc round pivot, from one angle to another (degrees, counter-clockwise from right).
    static void ArcWall(RoadObject road, Vector2 pivot, float radius, float from, float to)
    {
        var outline = new List<Vector2>();
        int steps = Mathf.CeilToInt(Mathf.Abs(to - from) / 5f);
        foreach (float r in new[] { radius - Thick / 2, radius + Thick / 2 })
        {
            var side = new List<Vector2>();
            for (int i = 0; i <= steps; i++)
            {
                float a = Mathf.Lerp(from, to, i / (float)steps) * Mathf.Deg2Rad;
                side.Add(pivot + r * new Vector2(Mathf.Cos(a), Mathf.Sin(a)));
            }
            if (outline.Count > 0) side.Reverse();
            outline.AddRange(side);
        }
        var polygon = Point("RoadWall", road.transform, Vector2.zero, 0).gameObject.AddComponent<PolygonCollider2D>();
        polygon.points = outline.ToArray();
        Tag(road, polygon);
    }

    static void Tag(RoadObject road, Collider2D wall)
    {
        wall.isTrigger = true;
        wall.gameObject.tag = "RoadWall";
        wall.gameObject.layer = LayerMask.NameToLayer("Road");
        ((List<GameObject>)SceneWiring.Get(road, "Walls")).Add(wall.gameObject);
    }

    // Both edges of a straight lane from a to b, leaving out the part between gapFrom and gapTo (distances from a).
    static void Edges(RoadObject road, Vector2 a, Vector2 b, float gapFrom = float.NaN, float gapTo = float.NaN, float half = Half)
    {
        Vector2 dir = (b - a).normalized, side = new Vector2(dir.y, -dir.x) * (half + Thick / 2);
        float length = (b - a).magnitude;
        foreach (var s in new[] { side, -side })
        {
            if (float.IsNaN(gapFrom))
            {
                Wall(road, a + s, b + s);
                continue;
            }
            if (gapFrom > 0) Wall(road, a + s, a + s + dir * gapFrom);
            if (gapTo < length) Wall(road, a + s + dir * gapTo, a + s + dir * length);
        }
    }

    // A trigger across the lane at a point, with the lane heading there.
    static BoxCollider2D Across(string name, Transform parent, Vector2 position, Vector2 heading, float depth, string layer)
    {
        var t = Point(name, parent, position, Mathf.Atan2(-heading.x, heading.y) * Mathf.Rad2Deg);
        t.gameObject.layer = LayerMask.NameToLayer(layer);
        var box = t.gameObject.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(2 * Half, depth);
        return box;
    }

    static T Straight<T>(string name) where T : RoadObject
    {
        var road = Road<T>(name);
        EndPoint(road, new Vector2(0, Length), 0);
        Edges(road, Vector2.zero, new Vector2(0, Length));
        if (road is RoadStraight)
        {
            var arrows = Point("arrows", road.transform, new Vector2(0, Length / 2), 0);
            var sprites = new List<SpriteRenderer> { Art("arrow", arrows, new Vector2(0, -1)), Art("arrow", arrows, new Vector2(0, 1)) };
            SceneWiring.Set(road, "arrows", arrows.gameObject);
            SceneWiring.Set(road, "arrowSprites", sprites);
        }
        if (road is RoadFinish)
        {
            SceneWiring.Set(road, "finishLine", Art("finishLine", road.transform, new Vector2(0, Length / 2)));
            var confetti = Point("confetti", road.transform, new Vector2(0, Length / 2), 0).gameObject;
            confetti.AddComponent<ParticleSystemRenderer>();
            SceneWiring.Set(road, "confetti", confetti.AddComponent<ParticleSystem>());
        }
        return road;
    }

    // A turn to the right (clockwise) round a pin at (radius, startY) through sweep degrees, after an
    // enter straight of startY; SetFlip mirrors it into a left turn.
    static T Turn<T>(string name, float radius, float startY, float sweep) where T : RoadTurn
    {
        var road = Road<T>(name);
        var pivot = new Vector2(radius, startY);
        SceneWiring.Set(road, "PivotPoint", Point("PivotPoint", road.transform, pivot, 0));
        var pin = Art("Pin", road.transform, pivot).gameObject.AddComponent<Pin>();
        road.Pin = pin;
        ArcWall(road, pivot, radius - Half - Thick / 2, 180, 180 - sweep);
        ArcWall(road, pivot, radius + Half + Thick / 2, 180, 180 - sweep);

        var text = new GameObject("RoadIndexText", typeof(RectTransform));
        text.transform.SetParent(road.transform, false);
        text.transform.localPosition = pivot + At(180 - sweep / 2) * (radius / 2);
        var tmp = text.AddComponent<TextMeshPro>();
        var index = text.AddComponent<PointIndexText>();
        SceneWiring.Set(index, "text", tmp);
        index.Road = road;
        SceneWiring.Set(road, "RoadIndexText", index);

        // The index point lies across the lane where the turn ends, a little past the end.
        float end = 180 - sweep;
        var point = Across("IndexPoint", road.transform, pivot + At(end) * radius + Tangent(end) * 0.15f, Tangent(end), 0.3f, "Road");
        point.gameObject.tag = "IndexPoint";
        var collider = point.gameObject.AddComponent<PointCollider>();
        collider.PointIndex = index;

        // Where a computer car starts holding: a slanted line, before the turn on the lane's outer
        // side and well into it on the inner side, so the rope comes out about as long as the
        // road's radius wherever the car is across the lane. The car sees a guide from 0.5 away
        // (Car.DetectAIFlingGuide), so the line lies that far beyond where it should press.
        float slope = radius > 4 ? 2.7f : 2.4f, lift = 0.3f + 0.5f * Mathf.Sqrt(1 + slope * slope);
        Guide("AIFlingGuide", road.transform, new Vector2(-1.8f, startY + lift - 1.7f * slope), new Vector2(0.9f, startY + lift + slope), 0.4f);
        // Where it lets go, after a short wait of its own: at the release guide, 22 degrees before
        // the turn's end, or on an early release at the early release guide, 34 degrees before it.
        foreach (var (guide, before) in new[] { ("AIEarlyReleaseGuide", 34f), ("AIReleaseGuide", 22f) })
        {
            Guide(guide, road.transform, pivot + At(end + before) * (radius + 1.5f), pivot + At(end + before) * (radius - 1.5f), 0.4f);
        }
        return road;
    }

    // A computer car's guide on the layer of its name: a trigger whose near edge runs from a to b,
    // reaching depth ahead of it (to the left of a to b).
    static void Guide(string name, Transform parent, Vector2 a, Vector2 b, float depth)
    {
        Vector2 edge = b - a, ahead = new Vector2(-edge.y, edge.x).normalized;
        var t = Point(name, parent, (a + b) / 2 + ahead * depth / 2, Mathf.Atan2(edge.y, edge.x) * Mathf.Rad2Deg);
        t.gameObject.layer = LayerMask.NameToLayer(name);
        var box = t.gameObject.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(edge.magnitude, depth);
    }

    static Vector2 At(float degrees) => new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad));

    // The heading of a clockwise drive at that angle round the pin.
    static Vector2 Tangent(float degrees) => new Vector2(Mathf.Sin(degrees * Mathf.Deg2Rad), -Mathf.Cos(degrees * Mathf.Deg2Rad));

    static RoadTurn HalfTurn()
    {
        var road = Turn<RoadTurn>("RoadTurn", 4.575f, 0, 90);
        EndPoint(road, new Vector2(4.575f, 4.575f), -90);
        return road;
    }

    static FullTurnRoad FullTurn()
    {
        var road = Turn<FullTurnRoad>("FullTurnRoad", 3.305f, 0, 180);
        EndPoint(road, new Vector2(6.61f, 0), 180);
        return road;
    }

    // An enter straight, a 270 degree loop that crosses over it, and an exit straight; the walls
    // leave the crossing open (the stand-in's physics has no layer rules for the bridge).
    static RoadBackTurn BackTurn()
    {
        const float radius = 3.305f, enter = Length * 1.278f;
        var road = Turn<RoadBackTurn>("RoadBackTurn", radius, enter, 270);
        float exitY = enter - radius, exitHalf = Half + ExitSlack;
        Edges(road, Vector2.zero, new Vector2(0, enter), exitY - exitHalf - Thick, exitY + exitHalf + Thick);
        Edges(road, new Vector2(radius, exitY), new Vector2(-exitY, exitY), radius - Half - Thick, radius + Half + Thick, exitHalf);
        EndPoint(road, new Vector2(-exitY, exitY), 90);
        SceneWiring.Set(road, "PerfectPoint", Point("PerfectPoint", road.transform, new Vector2(radius, exitY), 90));
        SceneWiring.Set(road, "EnterRoad", Art("EnterRoad", road.transform, new Vector2(0, exitY)).transform);
        SceneWiring.Set(road, "ExitRoad", Art("ExitRoad", road.transform, new Vector2(0, exitY)).transform);
        road.transform.Find("IndexPoint").GetComponent<PointCollider>().IsSortChanger = true;
        return road;
    }

    // ---- The car and the small pooled things.

    static Car Car(SceneWiring w)
    {
        var go = new GameObject("Car") { tag = "Car", layer = LayerMask.NameToLayer("Car") };
        go.AddComponent<SpriteRenderer>().sprite = new Sprite("Car");
        var body = go.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Dynamic;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        var car = go.AddComponent<Car>();
        SceneWiring.Set(car, "leftWheelPosition", Point("LeftWheel", go.transform, new Vector2(-0.2f, -0.35f), 0));
        SceneWiring.Set(car, "rightWeelPosition", Point("RightWheel", go.transform, new Vector2(0.2f, -0.35f), 0));

        var ropeSprite = Art("Rope", go.transform, Vector2.zero);
        ropeSprite.size = new Vector2(0.08f, 0);
        var ropeShadow = Art("RopeShadow", ropeSprite.transform, Vector2.zero);
        ropeShadow.size = new Vector2(0.08f, 0);
        var rope = ropeSprite.gameObject.AddComponent<Rope>();
        SceneWiring.Set(rope, "ropeShadow", ropeShadow);
        SceneWiring.Set(car, "rope", rope);
        SceneWiring.Set(car, "shadow", Art("Shadow", go.transform, new Vector2(0, -0.17f)));

        foreach (var name in new[] { "smokeParticle", "perfectSmokeParticle", "perfectParticle", "dustParticle", "burningSmokeParticle", "burningParticle" })
        {
            var particles = Point(name, go.transform, Vector2.zero, 0).gameObject;
            particles.AddComponent<ParticleSystemRenderer>();
            SceneWiring.Set(car, name, particles.AddComponent<ParticleSystem>());
        }
        var carTrail = Point("CarTrail", go.transform, new Vector2(0, -0.5f), 0).gameObject.AddComponent<TrailRenderer>();
        carTrail.time = 0.3f;
        SceneWiring.Set(car, "carTrail", carTrail);
        SceneWiring.Set(car, "playerPointer", Art("PlayerPointer", go.transform, new Vector2(0, 1f)));
        var driverName = new GameObject("DriverName", typeof(RectTransform));
        driverName.transform.SetParent(go.transform, false);
        driverName.transform.localPosition = new Vector3(0, 1f, 0);
        SceneWiring.Set(car, "driverNameText", driverName.AddComponent<TextMeshPro>());
        w.Wire(car);
        return car;
    }

    static RubyItem RubyItem()
    {
        var go = new GameObject("RubyItem");
        go.AddComponent<SpriteRenderer>().sprite = new Sprite("Ruby");
        go.AddComponent<Animator>();
        var circle = go.AddComponent<CircleCollider2D>();
        circle.isTrigger = true;
        circle.radius = 0.3f;
        var ruby = go.AddComponent<RubyItem>();
        var amount = new GameObject("CollectedAmount", typeof(RectTransform));
        amount.transform.SetParent(go.transform, false);
        SceneWiring.Set(ruby, "collectedAmount", amount.AddComponent<TextMeshPro>());
        return ruby;
    }

    static PinJoint PinJoint()
    {
        var go = new GameObject("PinJoint");
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.AddComponent<HingeJoint2D>();
        return go.AddComponent<PinJoint>();
    }

    static WheelTrail WheelTrail()
    {
        var go = new GameObject("WheelTrail");
        go.AddComponent<TrailRenderer>().time = 0.5f;
        return go.AddComponent<WheelTrail>();
    }

    static SoundObject SoundObject()
    {
        var go = new GameObject("SoundObject");
        go.AddComponent<AudioSource>();
        return go.AddComponent<SoundObject>();
    }

    // ---- Pooled UI: RectTransform objects whose texts, images and buttons are placeholder children.

    static T Ui<T>(SceneWiring w, string name, params System.Type[] components) where T : PoolableObject
    {
        var go = new GameObject(name, typeof(RectTransform));
        foreach (var type in components)
        {
            go.AddComponent(type);
        }
        var component = go.AddComponent<T>();
        w.Wire(component);
        return component;
    }

    // The popup sets itself on each row it takes from the pool; the template holds none.
    static MissionButton MissionButton(SceneWiring w)
    {
        var button = Ui<MissionButton>(w, "MissionButton");
        button.Popup = null;
        button.MissionInfo = null;
        return button;
    }

    // The row's car image is its own MenuCarAnimationHandler, not the scene's.
    static T Ranking<T>(SceneWiring w, string name) where T : PoolableObject
    {
        var go = new GameObject(name, typeof(RectTransform));
        var row = go.AddComponent<T>();
        var car = new GameObject("carImage", typeof(RectTransform));
        car.transform.SetParent(go.transform, false);
        car.AddComponent<Image>();
        SceneWiring.Set(row, "carImage", car.AddComponent<MenuCarAnimationHandler>());
        w.Wire(row);
        return row;
    }
}
