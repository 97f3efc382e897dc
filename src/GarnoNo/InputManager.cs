/*
 * Screen touch state read from Unity's Input; a touch counts as mouse button 0.
 */
using UnityEngine;

namespace GarnoNo
{
    public static class InputManager
    {
        public static bool ScreenTouchDown => Input.GetMouseButtonDown(0);

        public static bool ScreenTouching => Input.GetMouseButton(0);
    }
}
