// Stand-in for UnityEngine.Color (Unity's formulas, no engine): float RGBA, usually 0..1.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>, IFormattable
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public float this[int index]
        {
            get => index switch { 0 => r, 1 => g, 2 => b, 3 => a, _ => throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!") };
            set
            {
                switch (index)
                {
                    case 0: r = value; break;
                    case 1: g = value; break;
                    case 2: b = value; break;
                    case 3: a = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!");
                }
            }
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Color LerpUnclamped(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator *(float b, Color a) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);
        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            Color result = white;
            if (S == 0f)
            {
                result.r = V; result.g = V; result.b = V;
                return result;
            }
            if (V == 0f)
            {
                result.r = 0f; result.g = 0f; result.b = 0f;
                return result;
            }
            result.r = 0f; result.g = 0f; result.b = 0f;
            float hToFloor = H * 6f;
            int sector = (int)Mathf.Floor(hToFloor);
            float t = hToFloor - sector;
            float var1 = V * (1f - S);
            float var2 = V * (1f - S * t);
            float var3 = V * (1f - S * (1f - t));
            switch (sector)
            {
                case 0: result.r = V; result.g = var3; result.b = var1; break;
                case 1: result.r = var2; result.g = V; result.b = var1; break;
                case 2: result.r = var1; result.g = V; result.b = var3; break;
                case 3: result.r = var1; result.g = var2; result.b = V; break;
                case 4: result.r = var3; result.g = var1; result.b = V; break;
                case 5: result.r = V; result.g = var1; result.b = var2; break;
                case 6: result.r = V; result.g = var3; result.b = var1; break;
                case -1: result.r = V; result.g = var1; result.b = var2; break;
            }
            if (!hdr)
            {
                result.r = Mathf.Clamp(result.r, 0f, 1f);
                result.g = Mathf.Clamp(result.g, 0f, 1f);
                result.b = Mathf.Clamp(result.b, 0f, 1f);
            }
            return result;
        }

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
                RGBToHSVHelper(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
            else if (rgbColor.g > rgbColor.r)
                RGBToHSVHelper(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
            else
                RGBToHSVHelper(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
        }

        static void RGBToHSVHelper(float offset, float dominant, float colorOne, float colorTwo, out float H, out float S, out float V)
        {
            V = dominant;
            if (V == 0f)
            {
                S = 0f; H = 0f;
                return;
            }
            float small = colorOne > colorTwo ? colorTwo : colorOne;
            float diff = V - small;
            if (diff != 0f)
            {
                S = diff / V;
                H = offset + (colorOne - colorTwo) / diff;
            }
            else
            {
                S = 0f;
                H = offset + (colorOne - colorTwo);
            }
            H /= 6f;
            if (H < 0f) H += 1f;
        }

        public override bool Equals(object other) => other is Color c && Equals(c);
        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F3";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("RGBA({0}, {1}, {2}, {3})", r.ToString(format, formatProvider), g.ToString(format, formatProvider),
                b.ToString(format, formatProvider), a.ToString(format, formatProvider));
        }
    }
}
