/*
 * Pure growth formulas for economy values: exponential, with or without rounding up, linear, and
 * triangular-number sums.
 */
using System;

namespace GarnoNo
{
  public static class FormulaHelper
  {
    //Exponential scale of Value_Founds = Value_base * Value_multiplier ^ (Economy_max_level)
    public static double CalculateValue(double baseValue, double multiplier, int level)
    {
      // Rounds up to a whole number. For example, base 10, multiplier 1.15 and level 3 give 10 ×
      // 1.520875 = 15.20875, which becomes 16.
      return Math.Ceiling(baseValue * Math.Pow(multiplier, level));
    }

    public static double CalculateValuePrecise(double baseValue, double multiplier, int level)
    {
      return baseValue * Math.Pow(multiplier, level);
    }

    // Initial_fund * Levels * Multiplier
    public static double CalculateLinearValue(double initialValue, int level, double multiplier = 1)
    {
      // For example, 5 × 4 × 2 = 40.
      return initialValue * level * multiplier;
    }

    // Initial_fund * ( Levels * (Levels + 1) / 2)
    public static double CalculateGaussSumValue(double initialValue, int level, double multiplier = 1)
    {
      // level × (level + 1) is always even, so the integer division is exact. For example, level 4
      // gives 10, and 3 × 10 = 30.
      return initialValue * (level * (level + 1) / 2);
    }
  }
}
