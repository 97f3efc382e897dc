/*
 * Gives the generic ReorderableList a concrete, serializable float type.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace GarnoNo
{
    [Serializable]
    public class ReorderableListFloat : ReorderableList<float> { }
}
