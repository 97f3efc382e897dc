// Stand-in for the device's vibration (haptic engine): logs each haptic pattern it is asked to play.
public static class DeviceHaptics
{
    public static void Play(string type) => UnityEngine.Debug.Log("Haptic: " + type);
}
