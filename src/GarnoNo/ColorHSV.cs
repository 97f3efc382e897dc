/*
 * Holds a colour as hue, saturation, value and alpha, each kept in 0–1, and converts it implicitly
 * to and from Unity's Color through Color.RGBToHSV and Color.HSVToRGB. Lerp blends two colours
 * along the shorter way round the hue circle.
 */
using UnityEngine;

namespace GarnoNo
{
  public struct ColorHSV
  {
    public float h;
    public float s;
    public float v;
    public float a;

    public ColorHSV(float h, float s, float v, float a)
    {
      this.h = Mathf.Clamp01(h);
      this.s = Mathf.Clamp01(s);
      this.v = Mathf.Clamp01(v);
      this.a = Mathf.Clamp01(a);
    }

    public ColorHSV(float h, float s, float v)
    {
      this.h = Mathf.Clamp01(h);
      this.s = Mathf.Clamp01(s);
      this.v = Mathf.Clamp01(v);
      this.a = 1.0f;
    }

    /// <summary>
    /// Each channel is given on a 0–255 scale and divided by 255, so 255 becomes 1 and 128 becomes
    /// about 0.502.
    /// </summary>
    public ColorHSV(int h, int s, int v, int a)
    {
      this.h = Mathf.Clamp01(h / 255.0f);
      this.s = Mathf.Clamp01(s / 255.0f);
      this.v = Mathf.Clamp01(v / 255.0f);
      this.a = Mathf.Clamp01(a / 255.0f);
    }

    public ColorHSV(int h, int s, int v)
    {
      this.h = Mathf.Clamp01(h / 255.0f);
      this.s = Mathf.Clamp01(s / 255.0f);
      this.v = Mathf.Clamp01(v / 255.0f);
      this.a = 1.0f;
    }

    public ColorHSV(Color c)
    {
      Color.RGBToHSV(c, out h, out s, out v);
      // Alpha is copied as given, without the clamping the other constructors apply.
      this.a = c.a;
    }

    public static implicit operator Color(ColorHSV c)
    {
      Color color = Color.HSVToRGB(c.h, c.s, c.v);
      color.a = c.a;
      return color;
    }

    public static ColorHSV Lerp(ColorHSV c1, ColorHSV c2, float t)
    {
      // One hue is shifted up by 1 when the direct gap is larger than the gap across 0/1. For
      // example, with 0.9 to 0.1 the else branch compares 0.8 with 0.2, so c2.h becomes 1.1; at t
      // = 0.5 the lerp gives 1.0, which Repeat wraps to 0.
      if(c1.h<c2.h)
      {
        // Starting color smaller than end color
        if(c2.h - c1.h > c1.h + 1.0f - c2.h) // low path
        {
          c1.h += 1.0f;
        }
      }
      else
      {
        // Starting color larger than end color
        if(c1.h - c2.h > c2.h + 1.0f - c1.h) // low path
        {
          c2.h += 1.0f;
        }
      }
      
      float h = Mathf.Repeat(Mathf.Lerp(c1.h, c2.h, t), 1.0f);
      float s = Mathf.Lerp(c1.s, c2.s, t);
      float v = Mathf.Lerp(c1.v, c2.v, t);
        
      // Alpha is not blended: the three-argument constructor sets it to 1.
      return new ColorHSV(h, s, v);
    }

    public static ColorHSV Lerp(Color c1, Color c2, float t)
    {
      return Lerp(new ColorHSV(c1), new ColorHSV(c2), t);
    }
  }
}
