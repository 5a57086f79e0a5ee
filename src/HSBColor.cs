using UnityEngine;

/// <summary>
/// A colour as hue, saturation, brightness and alpha, each 0 to 1.
/// </summary>
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float a_h, float a_s, float a_b, float a_a)
	{
		h = a_h;
		s = a_s;
		b = a_b;
		a = a_a;
	}

	public static HSBColor FromColor(Color a_color)
	{
		float max = Mathf.Max(a_color.r, Mathf.Max(a_color.g, a_color.b));
		float min = Mathf.Min(a_color.r, Mathf.Min(a_color.g, a_color.b));
		float delta = max - min;

		float hue = 0f;
		if (delta > 0f)
		{
			// Ties go to red first, then green. For (1, 1, 0) the red branch gives (1 - 0) / 1 =
			// 1, so hue is 1/6.
			if (max == a_color.r)
			{
				hue = (a_color.g - a_color.b) / delta;
			}
			else if (max == a_color.g)
			{
				hue = 2f + (a_color.b - a_color.r) / delta;
			}
			else
			{
				hue = 4f + (a_color.r - a_color.g) / delta;
			}
			// The red branch gives -1 to 1, so the hue can be negative here. For example, (1, 0,
			// 0.5) gives -0.5/6, which wraps to 11/12.
			hue /= 6f;
			if (hue < 0f)
			{
				hue += 1f;
			}
		}

		// Black gives saturation 0 instead of dividing by zero.
		return new HSBColor(hue, max > 0f ? delta / max : 0f, max, a_color.a);
	}

	public Color ToColor()
	{
		// Saturation and brightness are clamped to 0..1, but alpha is passed through as it is.
		float brightness = Mathf.Clamp01(b);
		float saturation = Mathf.Clamp01(s);
		if (saturation <= 0f)
		{
			return new Color(brightness, brightness, brightness, a);
		}

		// Only the fractional part of h counts, so 1.25 and -0.75 both act as 0.25.
		float sector = (h - Mathf.Floor(h)) * 6f;
		// For h just below a whole number, sector can round to exactly 6, and % 6 folds that back
		// to 0.
		int index = (int)Mathf.Floor(sector) % 6;
		float fraction = sector - Mathf.Floor(sector);
		float p = brightness * (1f - saturation);
		float q = brightness * (1f - saturation * fraction);
		float t = brightness * (1f - saturation * (1f - fraction));

		switch (index)
		{
			case 0: return new Color(brightness, t, p, a);
			case 1: return new Color(q, brightness, p, a);
			case 2: return new Color(p, brightness, t, a);
			case 3: return new Color(p, q, brightness, a);
			case 4: return new Color(t, p, brightness, a);
			default: return new Color(brightness, p, q, a);
		}
	}
}
