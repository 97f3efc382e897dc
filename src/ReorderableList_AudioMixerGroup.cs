/*
 * Serializable reorderable list type specialized for Unity audio mixer groups.
 */
using System;
using GarnoNo;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class ReorderableList_AudioMixerGroup : ReorderableList<UnityEngine.Audio.AudioMixerGroup>
{
}
