// Stand-in for UnityEngine.Input: the host sets the mouse (one finger) state; the player loop turns a press into a per-frame down.
namespace UnityEngine
{
    public enum KeyCode { None = 0, T = 116, U = 117 }

    public static class Input
    {
        static bool held, pressPending, downThisFrame;

        public static Vector3 mousePosition { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;

        // Host hook: the left button (a touch) goes down or up; seen from the next frame.
        public static void SetMouseButton(bool down)
        {
            if (down == held) return;
            held = down;
            if (down) pressPending = true;
        }

        public static bool GetMouseButton(int button) => button == 0 && (held || downThisFrame);
        public static bool GetMouseButtonDown(int button) => button == 0 && downThisFrame;
        public static bool GetKeyDown(KeyCode key) => false;

        internal static void BeginFrame()
        {
            downThisFrame = pressPending;
            pressPending = false;
        }

        internal static void Reset()
        {
            held = pressPending = downThisFrame = false;
            mousePosition = Vector3.zero;
            simulateMouseWithTouches = true;
        }
    }
}
