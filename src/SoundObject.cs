/*
 * Plays pooled sounds through an attached AudioSource. Play assigns the clip and mixer group,
 * starts playback, and launches a coroutine that polls each frame until the source stops, then
 * calls Deactivate. Clip, Group and volume pass straight through to the source. Stop only halts
 * the source, so the running coroutine notices on its next poll and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Audio;

public class SoundObject : PoolableObject
{
    AudioSource _source;

    /// The clip of the sound
	public AudioClip Clip
    {
        get
        {
            return this.source.clip;
        }
        set
        {
            this.source.clip = value;
        }
    }

	/// The audio mixer group of the sound
	public AudioMixerGroup Group
    {
        get
        {
            return this.source.outputAudioMixerGroup;
        }
        set
        {
            this.source.outputAudioMixerGroup = value;
        }
    }

    /// The volume of the sound
    public float volume
    {
        get
        {
            return this.source.volume;
        }
        set
        {
            this.source.volume =value;
        }
    }

    /// <summary>
    /// The AudioSource is looked up on first use and then cached in _source.
    /// </summary>
    AudioSource source => this._source ?? (this._source = this.GetComponent<AudioSource>());

    /// Plays the sound
	public void Play(AudioClip clip, AudioMixerGroup group)
    {
        this.Clip = clip;
        this.Group = group;
        this.source.Play();
        StartCoroutine(this.CleanupRoutine());
    }

    /// Stops the sound
	public void Stop()
    {
        this.source.Stop();
    }

    IEnumerator CleanupRoutine()
    {
        // Skips one frame before polling isPlaying.
        yield return null;

        while (this.source.isPlaying)
        {
            yield return null;
        }

        this.Deactivate();
    }

    public override void CleanUp()
    {
    }

    /// The init for the object
    public override void Init()
    {
    }

    /// <summary>
    /// Same effect as setting the volume property.
    /// </summary>
    public void VolumeControl(float val)
    {
        volume = val;
    }
}
