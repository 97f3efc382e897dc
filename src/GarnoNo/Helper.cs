/*
 * Static maths helpers. Angles are degrees counter-clockwise from Vector2.right, in (-180, 180],
 * so DegreeToDirection(90) is Vector2.up and AngleBetweenVector2(from, to) is the angle of
 * to - from.
 */
using System;
using UnityEngine;

namespace GarnoNo
{
    public static class Helper
    {
        public static float DirectionToDegree(this Vector2 dir)
        {
            return (float)(Math.Atan2(dir.y, dir.x) * 180.0 / Math.PI);
        }

        public static Vector2 DegreeToDirection(this float degree)
        {
            double radians = degree * Math.PI / 180.0;
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }

        public static float AngleBetweenVector2(Vector2 from, Vector2 to)
        {
            return DirectionToDegree(to - from);
        }

        /// <summary>
        /// Like Mathf.Lerp, t is clamped to 0..1.
        /// </summary>
        public static double Lerp(double a, double b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        /// <summary>
        /// True on iOS when the screen has the iPhone X's tall aspect (2436 x 1125 points, about
        /// 2.17 : 1), in either orientation.
        /// </summary>
        public static bool IsIPhoneX
        {
            get
            {
                if (Application.platform != RuntimePlatform.IPhonePlayer || Screen.width == 0 || Screen.height == 0)
                {
                    return false;
                }

                float aspect = (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height);
                return Math.Abs(aspect - 2436f / 1125f) < 0.01f;
            }
        }
    }
}
