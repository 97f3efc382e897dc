/*
 * Extension methods used across the game. They edit single axes of a transform's world position,
 * and slice, project and rotate vectors. They pick random items or indices and shuffle lists with
 * UnityEngine.Random, and format ordinals, abbreviated large numbers and durations as text. They
 * also split integers into jittered parts, tweak UI and sprite colours, test centre-based
 * rectangle overlap and camera visibility, recolour meshes, push 2D bodies away from an explosion
 * point, and copy a sprite's physics outline into a polygon collider. They keep no state of their
 * own, and many overloads just convert their argument and forward to a sibling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace GarnoNo
{
    public static class RubyExtensionMethods
    {
        #region Transforms

        // Transform.position: With extensions, we can change part of the position, because
        // the axial components are properties that get and set the full position.
        public static void SetX(this Transform transform, float x)
        {
            // Works on the world position, so a parented object's localPosition changes to match.
            Vector3 p = transform.position;
            p.x = x;
            transform.position = p;
        }

        public static void SetY(this Transform transform, float y)
        {
            Vector3 p = transform.position;
            p.y = y;
            transform.position = p;
        }

        public static void SetZ(this Transform transform, float z)
        {
            Vector3 p = transform.position;
            p.z = z;
            transform.position = p;
        }

        public static void SetXY(this Transform transform, Vector2 xy)
        {
            transform.SetXY(xy.x, xy.y);
        }

        public static void SetXY(this Transform transform, float x, float y)
        {
            Vector3 p = transform.position;
            p.x = x;
            p.y = y;
            transform.position = p;
        }

        /// <summary>
        /// The Vector2's y component lands in the transform's z.
        /// </summary>
        public static void SetXZ(this Transform transform, Vector2 xz)
        {
            transform.SetXZ(xz.x, xz.y);
        }

        public static void SetXZ(this Transform transform, float x, float z)
        {
            Vector3 p = transform.position;
            p.x = x;
            p.z = z;
            transform.position = p;
        }

        /// <summary>
        /// World-space position and rotation; LocalPose below returns the parent-relative pair.
        /// </summary>
        public static Pose Pose(this Transform transform)
        {
            return new Pose(transform.position, transform.rotation);
        }

        public static Pose LocalPose(this Transform transform)
        {
            return new Pose(transform.localPosition, transform.localRotation);
        }

        #endregion
        #region Vectors

        public static Vector2 xy(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static Vector2 xz(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        /// <summary>
        /// Lifts to 3D with z set to 0.
        /// </summary>
        public static Vector3 xy0(this Vector2 v)
        {
            return new Vector3(v.x, v.y);
        }

        /// <summary>
        /// Returns angle2 minus angle1 as Helper.DirectionToDegree gives them, with no wrapping
        /// into any range, so it is positive when v2's angle is the larger.
        /// </summary>
        public static float AngleTo(this Vector2 v1, Vector2 v2)
        {
            float angle1 = Helper.DirectionToDegree(v1);
            float angle2 = Helper.DirectionToDegree(v2);

            return angle2 - angle1;
        }

        /// <summary>
        /// The cross product's magnitude is the perpendicular distance times the length of
        /// direction, so the result is the true distance only for a unit-length direction. The Ray
        /// overload supplies one because Ray keeps its direction normalized.
        /// </summary>
        public static float DistanceToLine(this Vector3 v, Vector3 origin, Vector3 direction)
        {
            return Vector3.Cross(direction, v - origin).magnitude;
        }

        public static float DistanceToLine(this Vector3 v, Ray ray)
        {
            return DistanceToLine(v, ray.origin, ray.direction);
        }

        /// <summary>
        /// Normalizes direction first, so any non-zero length works, then projects v onto the line
        /// through origin. Example: origin (0,0,0), direction (2,0,0) and v (3,4,0) give dot 3 and
        /// the point (3,0,0).
        /// </summary>
        public static Vector3 NearestPointOnLine(this Vector3 v, Vector3 origin, Vector3 direction)
        {
            direction.Normalize();
            v = v - origin;

            float dot = Vector3.Dot(v, direction);
            return origin + (direction * dot);
        }

        public static Vector3 NearestPointOnLine(this Vector3 v, Ray ray)
        {
            return NearestPointOnLine(v, ray.origin, ray.direction);
        }

        /// <summary>
        /// Rotates about the z axis by lifting to z = 0, applying a rotation matrix and dropping z
        /// again; positive degrees turn +x toward +y.
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            Matrix4x4 rotMatrix = Matrix4x4.Rotate(Quaternion.Euler(0, 0, degrees));
            Vector3 rotated = rotMatrix * v.xy0();
            return rotated.xy();
        }
        #endregion
        #region Collections

        /// <summary>
        /// 现有集合中随机获取一个
        /// </summary>
        public static T GetRandomDistinct<T>(this IEnumerable<T> list, IEnumerable<T> selectedList, int trials = 50)
        {
            T result = default(T);

            if (list.Count() == 0)
                return result;

            int count = 0;
            // Keeps the first draw not found in selectedList. If all trials draws are already
            // selected, the last draw is returned anyway. An empty list returns default(T).
            while (count < trials)
            {
                result = list.GetRandom();
                if (selectedList.Contains(result))
                {
                    count++;
                    continue;
                }
                break;
            }

            return result;
        }

        /// <summary>
        /// 随机获取集合中的一个
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> list)
        {
            // With no predicate the first draw is always accepted, so the trial count only has to
            // be non-zero.
            return list.GetRandom(null, 10);
        }
        
        /// <summary>
        /// 随机获取规则集合中一项
        /// </summary>
        public static T GetRandom<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials = 10)
        {
            T result = default(T);
            // An empty source or used-up trials yields default(T). Each rejected draw recurses
            // with one trial fewer, so at most trials draws are made, and a predicate no element
            // satisfies ends in default(T).
            if (list.Count() < 1 || trials == 0)
            {
                return result;
            }

            // Integer Random.Range excludes its maximum, so rnd is a valid index from 0 to Count()
            // - 1.
            int rnd = Random.Range(0, list.Count());

            result = list.ElementAt(rnd);

            if (predicate != null && !predicate(result))
            {
                return list.GetRandom(predicate, trials - 1);
            }

            return result;
        }

        /// <summary>
        ///  Fisher–Yates shuffle
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // The upper bound is exclusive, so n + 1 lets k equal n and an element may stay
                // where it is, as Fisher–Yates needs.
                int k = Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// 随机获取一个符合规则的索引
        /// </summary>
        public static int GetRandomIndex<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials=50)
        {
            // Same draw-and-retry scheme as GetRandom, but returns the index; -1 means an empty
            // source or that every trial drew a rejected element.
            if (list.Count() < 1 || trials == 0)
                return -1;

            int rnd = Random.Range(0, list.Count());
            T ele = list.ElementAt(rnd);
            if (predicate != null && !predicate(ele))
            {
                return list.GetRandomIndex(predicate, trials-1);
            }
            return rnd;
        }


        #endregion
        #region Texts

        /// <summary>
        /// The suffix for magnitude m is the character at m - 1, so thousands get 'k' and millions
        /// get 'm'; the 15 entries cover magnitudes 1 to 15.
        /// </summary>
        private const string magnitudeSuffixes = "kmbtqQZMARTWPYX";

        public static string GetOrderText(this int index)
        {
            string text = string.Empty;

            // The last two digits are checked first so 11 to 19 (e.g. 112) take 'th'. Otherwise
            // the last digit picks st, nd or rd, so 21 gives 21st and 103 gives 103rd.
            int t = index % 100;
            // special cases
            if (t > 10 && t < 20)
            {
                text = string.Format("{0}th", index);
            }
            else
            {
                t = t % 10;
                switch (t)
                {
                    case 1:
                        text = string.Format("{0}st", index);
                        break;
                    case 2:
                        text = string.Format("{0}nd", index);
                        break;
                    case 3:
                        text = string.Format("{0}rd", index);
                        break;
                    default:
                        text = string.Format("{0}th", index);
                        break;
                }
            }

            return text;
        }

        /// <summary>
        /// 缩写数字
        /// </summary>
        public static string AbbrivateNum(this float num)
        {
            // Floors before abbreviating, so 1999.9 is treated as 1999.
            return AbbrivateNum(Mathf.FloorToInt(num));
        }

        /// <summary>
        /// 缩写数字
        /// </summary>
        public static string AbbrivateNum(this int num)
        {
            // Below 1000 the number is printed unchanged. Above that, magnitude counts whole
            // groups of thousands: 1500 gives a log ratio of about 1.06, magnitude 1, and the text
            // 1.50k.
            if (num < 1000)
                return string.Empty + num;

            int magnitude = (int)(Mathf.Log(num) / Mathf.Log(1000));
            return string.Format("{0:0.00}{1}", num / Mathf.Pow(1000, magnitude), magnitudeSuffixes.ElementAt(magnitude - 1));
        }

        /// <summary>
        /// 缩写数字
        /// </summary>
        public static string AbbrivateNum(this ulong num)
        {
            if (num < 1000)
                return string.Empty + num;

            // Same magnitude rule, but the two-decimal text is cut to four characters and a
            // trailing dot is trimmed, giving about three significant digits. For example 1234
            // gives 1.23k, 12345 gives 12.3k, and 123456 becomes 123.46, then 123., then 123k.
            int magnitude = (int)(Math.Log(num) / Math.Log(1000));
            string resultNum = string.Format("{0:0.00}", num / Math.Pow(1000, magnitude));
            resultNum = resultNum.Substring(0, 4).Trim('.');

            return string.Format("{0}{1}", resultNum, magnitudeSuffixes.ElementAt(magnitude - 1));
        }

        /// <summary>
        /// 缩写数字
        /// </summary>
        public static string AbbrivateNum(this double num)
        {
            // Below 1000 the double is shown with group separators and no decimals via N0, so
            // 999.6 prints as 1,000 (with the current culture's separator) yet is not abbreviated.
            if (num < 1000)
                return num.ToString("N0");

            int magnitude = (int)(Math.Log(num) / Math.Log(1000));
            string resultNum = string.Format("{0:0.00}", num / Math.Pow(1000, magnitude));
            resultNum = resultNum.Substring(0, 4).Trim('.');

            return string.Format("{0}{1}", resultNum, magnitudeSuffixes.ElementAt(magnitude - 1));
        }

        #endregion
        #region Number

        /// <summary>
        /// Recursively splits val into distAmount integer parts. Each step takes the even share
        /// plus a random jitter of up to half of it either way, and the last part takes whatever
        /// remains. Example: 10 into 3 gives share 3 and jitter ±1, say cut 4; then 6 into 2 gives
        /// share 3, say cut 2; the last part is 4, so the result is [4, 2, 4].
        /// </summary>
        public static int[] Distribute(this int val, int distAmount)
        {
            if (distAmount <= 1)
                return new int[] { val };

            // A value below the part count is raised to it, so the parts can then sum to more than
            // the caller passed.
            if (val < distAmount)
                val = distAmount;

            int[] result = new int[1];

            // slice another
            int targetVal = val / distAmount;
            int half = targetVal / 2;            
            int cut = targetVal + UnityEngine.Random.Range(-half, half + 1);

            // pass this as an item
            result[0] = cut;

            // slice other as recursive
            val -= cut;

            // add to existing array and return
            return result.AddRange(Distribute(val, distAmount - 1));
        }

        /// <summary>
        /// Returns a new array with a's items followed by b's; neither input is changed.
        /// </summary>
        public static int[] AddRange(this int[] a, int[] b)
        {
            int[] result = new int[a.Length + b.Length];
            Array.Copy(a, result, a.Length);
            Array.ConstrainedCopy(b, 0, result, a.Length, b.Length);
            return result;
        }

        /// <summary>
        /// Exclusive by default: 5.Between(0, 5) is false, and it is true only with inclusive set.
        /// </summary>
        public static bool Between(this int x, int min, int max, bool inclusive = false)
        {
            if (inclusive)
                return (x <= max) && (x >= min);
            return (x < max) && (x > min);
        }

        public static bool Between(this float x, float min, float max, bool inclusive = false)
        {
            if (inclusive)
                return (x <= max) && (x >= min);
            return (x < max) && (x > min);
        }
        #endregion
        #region Graphic

        /// <summary>
        /// Change only alpha
        /// </summary>
        public static void SetAlpha(this UnityEngine.UI.Graphic graphic, float a)
        {
            // Color is a struct, so the copy is edited and assigned back to update the graphic.
            Color c = graphic.color;
            c.a = a;
            graphic.color = c;
        }

        public static void SetColorV(this UnityEngine.UI.Graphic graphic, float v)
        {
            // Builds a ColorHSV from the current colour, replaces its v and assigns it back, which
            // relies on ColorHSV converting to Color.
            ColorHSV hsv = new ColorHSV(graphic.color);
            hsv.v = v;
            graphic.color = hsv;
        }

        public static void SetColorS(this UnityEngine.UI.Graphic graphic, float s)
        {
            ColorHSV hsv = new ColorHSV(graphic.color);
            hsv.s = s;
            graphic.color = hsv;
        }
        #endregion
        #region Sprite
        public static void SetAlpha(this UnityEngine.SpriteRenderer sr, float a)
        {
            Color c = sr.color;
            c.a = a;
            sr.color = c;
        }

        /// <summary>
        /// Same HSV round trip as the UI Graphic overloads, applied to the sprite renderer's tint.
        /// </summary>
        public static void SetColorV(this UnityEngine.SpriteRenderer sr, float v)
        {
            ColorHSV hsv = new ColorHSV(sr.color);
            hsv.v = v;
            sr.color = hsv;
        }

        public static void SetColorS(this UnityEngine.SpriteRenderer sr, float s)
        {
            ColorHSV hsv = new ColorHSV(sr.color);
            hsv.s = s;
            sr.color = hsv;
        }
        #endregion
        #region Rect
        /// <summary>
        /// Treats x and y as the rectangle's centre, not Unity's usual corner, matching SimpleRect;
        /// edges that only touch count as a collision. Example: 2x2 rectangles centred at (0,0) and
        /// (2,0) meet at x = 1 and collide.
        /// </summary>
        public static bool CollidesWith(this Rect r1, Rect r2)
        {

            float r1HalfWidth = r1.width / 2;
            float r2HalfWidth = r2.width / 2;

            float r1HalfHeight = r1.height / 2;
            float r2HalfHeight = r2.height / 2;

            float r1xMin = r1.x - r1HalfWidth;
            float r2xMin = r2.x - r2HalfWidth;

            float r1xMax = r1.x + r1HalfWidth;
            float r2xMax = r2.x + r2HalfWidth;

            float r1yMax = r1.y + r1HalfHeight;
            float r2yMax = r2.y + r2HalfHeight;

            float r1yMin = r1.y - r1HalfHeight;
            float r2yMin = r2.y - r2HalfHeight;

            bool xCollides = !(r1xMax < r2xMin || r1xMin > r2xMax);
            bool yCollides = !(r1yMax < r2yMin || r1yMin > r2yMax);

            return xCollides && yCollides;
        }

        /// <summary>
        /// x and y take the world position of the pivot, while width and height come from rect in
        /// local units, unaffected by scale; CollidesWith reads that position as the centre.
        /// </summary>
        public static Rect SimpleRect(this RectTransform t)
        {
            return new Rect
            {
                x = t.position.x,
                y = t.position.y,
                width = t.rect.width,
                height = t.rect.height
            };
        }

        #endregion
        #region Visibility Calculation

        /// <summary>
        /// Determines if transform visible to camera
        /// </summary>
        public static bool IsVisibleToCamera(this Transform transform, Camera camera)
        {
            // Unity's bool conversion treats destroyed objects as missing, so they return false.
            if (!transform || !camera)
                return false;

            Vector3 viewpos = camera.WorldToViewportPoint(transform.position);

            // Tests only the transform's pivot. z > 0 keeps the point in front of the camera, and
            // x and y strictly inside 0 to 1 keep it in view, so a point exactly on the screen
            // edge is not visible.
            if (viewpos.z > 0 && viewpos.x > 0 && viewpos.x < 1 && viewpos.y > 0 && viewpos.y < 1)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Mesh Color
        public static void ChangeMeshColor<T>(this T comp, Color color) where T : Component
        {
            MeshFilter mf = comp.GetComponent<MeshFilter>();
            if (mf != null)
            {
                // Reading MeshFilter.mesh gives this object its own mesh instance, so other
                // objects sharing the mesh are not recoloured.
                Mesh mesh = mf.mesh;

                if (mesh != null)
                {
                    Color[] mColors = mesh.colors;

                    // A mesh without vertex colours gets a fresh array with one entry per vertex.
                    if (mColors.Length <= 0)
                    {
                        mColors = new Color[mesh.vertices.Length];
                    }

                    for (int i = 0; i < mColors.Length; i++)
                    {
                        mColors[i] = color;
                    }
                    // Assigning the array back is what updates the mesh; editing the returned copy
                    // alone does not.
                    mesh.colors = mColors;
                }
            }
        }

        public static void ChangeMeshColor<T>(this T comp, Color32 color32) where T : Component
        {
            Color color = color32;
            comp.ChangeMeshColor(color);
        }

        /// <summary>
        /// Reads the code as RRGGBBAA via ToColor.
        /// </summary>
        public static void ChangeMeshColor<T>(this T comp, uint colorCode) where T : Component
        {
            comp.ChangeMeshColor(colorCode.ToColor());
        }

        public static Color ToColor(this uint colorCode)
        {
            // Red sits in the top byte and alpha in the lowest: 0xFF000080 gives red 255, green 0,
            // blue 0 and alpha 128.
            byte r = Convert.ToByte((colorCode & 0xff000000) >> 24);
            byte g = Convert.ToByte((colorCode & 0x00ff0000) >> 16);
            byte b = Convert.ToByte((colorCode & 0x0000ff00) >> 8);
            byte a = Convert.ToByte(colorCode & 0x000000ff);

            return new Color32(r, g, b, a);
        }

        public static Color ToColor(this int colorCode)
        {
            // The cast keeps the bit pattern, so a negative int maps to a code with the top bit
            // set.
            return ((uint)colorCode).ToColor();
        }

        public static Color ChangeAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
        #endregion
        #region Rigidbody

        public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            // dir points from the explosion to the body, so the force pushes away. wearoff falls
            // linearly from 1 at the centre to 0 at the radius, and beyond the radius the force is
            // zero. Example: force 10, radius 5 and distance 2 give wearoff 0.6 and a push of 6.
            Vector3 dir = (body.transform.position - explosionPosition);
            float wearoff = 1 - (dir.magnitude / explosionRadius);

            body.AddForce(dir.normalized * (wearoff <= 0f ? 0f : explosionForce) * wearoff);
        }

        /// <summary>
        /// Apply a bit upward uplift
        /// </summary>
        public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier)
        {
            Vector3 dir = (body.transform.position - explosionPosition);
            float wearoff = 1 - (dir.magnitude / explosionRadius);
            Vector3 baseForce = dir.normalized * (wearoff <= 0f ? 0f : explosionForce) * wearoff;
            body.AddForce(baseForce);

            // The upward push depends only on upliftModifier and the radius, not on distance, so
            // it is added even to bodies outside the radius. Example: force 10, radius 5 and
            // modifier 1 add 8 upward.
            float upliftWearoff = 1 - upliftModifier / explosionRadius;
            Vector3 upliftForce = Vector2.up * explosionForce * upliftWearoff;
            body.AddForce(upliftForce);
        }
        #endregion

        #region Timespan
        public static string TimeFormat(this TimeSpan span)
        {
            string result = string.Empty;

            if (span.Days > 0)
            {
                // Shows the two largest units and drops the rest: 1 day 3 hours prints 1d 3hr, and
                // 90 seconds prints 1min 30sec.
                result = string.Format("{0}d {1}hr", (int)span.TotalDays, span.Hours);
            }
            else if (span.Hours > 0)
            {
                result = string.Format("{0}hr {1}min", span.Hours, span.Minutes);
            }
            else if (span.Minutes > 0)
            {
                result = string.Format("{0}min {1}sec", span.Minutes, span.Seconds);
            }
            else
            {
                result = string.Format("{0}sec", span.Seconds);
            }

            return result;
        }
        #endregion

        #region Physics

        public static void UpdatePhysicsShape(this PolygonCollider2D col, Sprite sprite)
        {
            // Sets the path count first so the collider has a slot for every physics shape the
            // sprite defines, then copies each outline into the matching path.
            col.pathCount = sprite.GetPhysicsShapeCount();
            for (int i = 0; i < col.pathCount; i++)
            {
                List<Vector2> physicsShape = new List<Vector2>();
                sprite.GetPhysicsShape(i, physicsShape);
                col.SetPath(i, physicsShape.ToArray());
            }
        }
        #endregion
    }
}
