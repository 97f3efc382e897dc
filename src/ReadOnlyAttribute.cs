/*
 * Marker attribute that inspector drawing code can detect on a field.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute { }
