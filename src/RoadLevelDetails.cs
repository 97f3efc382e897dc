/*
 * One road level of a solo run: its background and point text colours and the score after which
 * the road changes to it.
 */
using System;
using UnityEngine;

[Serializable]
public class RoadLevelDetails
{
    public Color BackgroundColor;
    public Color TextColor;
    public int PointToChange;
}
