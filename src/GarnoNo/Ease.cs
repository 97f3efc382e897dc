/*
 * Easing curves: value runs from 0 to 1 and the result from start to end.
 */
using System;

namespace GarnoNo
{
    public static class Ease
    {
        public static float EaseInOutSine(float start, float end, float value)
        {
            return start + (end - start) * 0.5f * (1f - (float)Math.Cos(Math.PI * value));
        }
    }
}
