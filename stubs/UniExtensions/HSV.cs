/*
 * Stand-in for UniExtensions' HSV colour (namespace UniExtensions.Colors): hue, saturation and
 * value in 0..1 (the hue wraps around) converted to an RGB Color with ToRGB().
 */
using UnityEngine;

namespace UniExtensions.Colors
{
	public struct HSV
	{
		public float h;
		public float s;
		public float v;

		public HSV(float h, float s, float v)
		{
			this.h = h;
			this.s = s;
			this.v = v;
		}

		public Color ToRGB()
		{
			float hue = h - Mathf.Floor(h);
			float sat = Mathf.Clamp01(s);
			float val = Mathf.Clamp01(v);
			float sector = hue * 6f;
			int i = (int)Mathf.Floor(sector) % 6;
			float f = sector - Mathf.Floor(sector);
			float p = val * (1f - sat);
			float q = val * (1f - sat * f);
			float t = val * (1f - sat * (1f - f));
			switch (i)
			{
				case 0: return new Color(val, t, p);
				case 1: return new Color(q, val, p);
				case 2: return new Color(p, val, t);
				case 3: return new Color(p, q, val);
				case 4: return new Color(t, p, val);
				default: return new Color(val, p, q);
			}
		}
	}
}
