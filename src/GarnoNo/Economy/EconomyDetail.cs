/*
 * Serializable pair of a float base value and a double multiplier.
 */
using System;
using UnityEngine;

namespace GarnoNo.Economy
{
    [Serializable]
    public class EconomyDetail
    {
        public float BaseValue;
        public double Multiplier;
    }
}
