/*
 * Plays the game's sounds, reached through static methods. A one-shot sound is played by a pooled
 * SoundObject with the clip listed at its AudioTypes index. The tire screech and the lightning
 * shock are looping sources that fade in and out. At start the kept sound setting is applied.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Finds the scene's SoundManager on first use, and again whenever the cached one is gone, so every
/// static call does nothing when there is none. A one-shot takes its clip from the clips entry at
/// the AudioTypes value, and its mixer group from the same index, or from the last group when that
/// list is shorter. Each loop keeps a target volume, 1 after Play and 0 after Stop, and a fade
/// speed. Update moves the source's volume toward that target each frame and stops the source once
/// it has faded to zero.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string SoundSettingKey = "SoundSettingKey";

    [SerializeField] private ReorderableList_AudioClip clips;
    [SerializeField] private ReorderableList_AudioMixerGroup groups;
    [SerializeField] private AudioSource tireScreechSource;
    [SerializeField] private AudioSource lightningShockSource;

    private float tireScreechTarget;
    private float tireScreechSpeed;
    private float lightningShockTarget;
    private float lightningShockSpeed;

    private static SoundManager instance;
    private static SoundManager Instance => instance != null ? instance : (instance = FindObjectOfType<SoundManager>());

    private void Start()
    {
        // The setting is 0 for off; any other value, or none saved yet, plays at full volume.
        AudioListener.volume = PlayerPrefs.GetInt(SoundSettingKey, 1) == 0 ? 0 : 1;
    }

    private void Update()
    {
        StepLoop(tireScreechSource, tireScreechTarget, tireScreechSpeed);
        StepLoop(lightningShockSource, lightningShockTarget, lightningShockSpeed);
    }

    public static void PlaySound(AudioTypes type)
    {
        if (Instance == null)
        {
            return;
        }

        int index = (int)type;
        // A type with no clip, or with a null entry, plays nothing.
        if (index >= Instance.clips.List.Count || Instance.clips.List[index] == null)
        {
            return;
        }

        AudioMixerGroup group = null;
        if (Instance.groups != null && Instance.groups.List.Count > 0)
        {
            // With three groups, index 5 uses group 2; a missing or empty group list gives a null
            // group.
            group = Instance.groups.List[Mathf.Min(index, Instance.groups.List.Count - 1)];
        }

        SoundObject sound = ObjectPooler.Instance.GetPooledObject<SoundObject>();
        sound.Play(Instance.clips.List[index], group);
    }

    public static void PlayTireScreech(float fadeTime)
    {
        if (Instance == null)
        {
            return;
        }
        // Calling this during a fade-out keeps the playing source and fades it back up from its
        // current volume.
        Instance.StartLoop(Instance.tireScreechSource);
        Instance.tireScreechTarget = 1f;
        Instance.tireScreechSpeed = FadeSpeed(fadeTime);
    }

    public static void StopTireScreech(float fadeTime)
    {
        if (Instance == null)
        {
            return;
        }
        // The source keeps playing until StepLoop has faded it to zero.
        Instance.tireScreechTarget = 0f;
        Instance.tireScreechSpeed = FadeSpeed(fadeTime);
    }

    public static void PlayLightningShock(float fadeTime)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.StartLoop(Instance.lightningShockSource);
        Instance.lightningShockTarget = 1f;
        Instance.lightningShockSpeed = FadeSpeed(fadeTime);
    }

    public static void StopLightningShock(float fadeTime)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.lightningShockTarget = 0f;
        Instance.lightningShockSpeed = FadeSpeed(fadeTime);
    }

    private static float FadeSpeed(float fadeTime)
    {
        // Volume per second: a fade time of 0.5 gives 2, a full fade in half a second; zero or
        // less jumps to the target in one frame.
        return fadeTime > 0f ? 1f / fadeTime : float.MaxValue;
    }

    private void StartLoop(AudioSource source)
    {
        if (source == null || source.isPlaying)
        {
            return;
        }

        source.loop = true;
        // Starts at zero so it rises over the fade time instead of playing at full volume at once.
        source.volume = 0f;
        source.Play();
    }

    // Unscaled time, so the loops also fade while the tutorial holds the game still.
    private void StepLoop(AudioSource source, float target, float speed)
    {
        if (source == null || !source.isPlaying)
        {
            return;
        }

        source.volume = Mathf.MoveTowards(source.volume, target, speed * Time.unscaledDeltaTime);
        if (target <= 0f && source.volume <= 0f)
        {
            source.Stop();
        }
    }
}
