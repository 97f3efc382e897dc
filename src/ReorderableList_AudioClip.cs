/*
 * Serializable reorderable list type specialized for Unity audio clips.
 */
using System;
using GarnoNo;
using UnityEngine;

[Serializable]
public class ReorderableList_AudioClip : ReorderableList<UnityEngine.AudioClip>
{
}
