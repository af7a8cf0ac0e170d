/*
 * Stand-in for the game's UnityEngine assembly, written from the calls in src/: only the types and
 * members that src/ and the host use, with Unity's meaning. Nothing is rendered: GUI.DrawTexture
 * is written to DrawLog. Event.current carries the mouse position and click that the host sets.
 */
using System;
using GameStandIn;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public Vector2 normalized
        {
            get
            {
                Vector2 copy = this;
                copy.Normalize();
                return copy;
            }
        }

        /// <summary>Too short a vector becomes zero, as in Unity.</summary>
        public void Normalize()
        {
            float length = magnitude;
            this = length > 1E-05f ? this / length : zero;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return a + (b - a) * Mathf.Clamp(t, 0f, 1f);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        /// <summary>Approximate, as in Unity.</summary>
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object other) => other is Vector2 vector && this == vector;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        /// <summary>
        /// Unity prints fixed decimals with a space after each comma; here it prints at most one
        /// decimal and no space, so (12.5, 40) prints as (12.5,40).
        /// </summary>
        public override string ToString() => "(" + DrawLog.Format(x) + "," + DrawLog.Format(y) + ")";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static Vector3 zero => new Vector3();
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
        public Vector2 size => new Vector2(width, height);

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public override string ToString()
        {
            // Unity prints named fields (x:, y:, width:, height:); here it is position then size,
            // e.g. (10,34 520x24).
            return "(" + DrawLog.Format(x) + "," + DrawLog.Format(y) + " " + DrawLog.Format(width) + "x" + DrawLog.Format(height) + ")";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString()
        {
            // Unity prints RGBA as fractions; here each channel is a percentage, so white prints
            // as rgba(100%,100%,100%,100%).
            return "rgba(" + DrawLog.Format(r * 100f) + "%," + DrawLog.Format(g * 100f) + "%," + DrawLog.Format(b * 100f) + "%," + DrawLog.Format(a * 100f) + "%)";
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float value) => Math.Abs(value);
        public static int Abs(int value) => Math.Abs(value);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int CeilToInt(float value) => (int)Math.Ceiling(value);
        public static float Tan(float radians) => (float)Math.Tan(radians);
        public static float Cos(float radians) => (float)Math.Cos(radians);
        public static float Sin(float radians) => (float)Math.Sin(radians);

        /// <summary>Wraps t into [0, length).</summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }
    }

    public class Texture
    {
        public string name;
    }

    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" };
    }

    public class RenderTexture : Texture
    {
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill)
        {
            DrawLog.Add("texture", position, image.name, "color=" + color + " " + scaleMode);
        }
    }

    public enum EventType
    {
        /// <summary>
        /// There are only three members, numbered 0 to 2; in Unity MouseUp is 1, Repaint 7 and Used
        /// 12, so numeric values differ.
        /// </summary>
        MouseUp,
        Repaint,
        Used
    }

    /// <summary>The current GUI event: where the mouse is, and whether it was just clicked.</summary>
    public class Event
    {
        /// <summary>
        /// One instance serves the whole run, and the host sets its fields; in Unity, current is
        /// replaced for each GUI event.
        /// </summary>
        public static Event current { get; } = new Event();

        public EventType type = EventType.Repaint;
        public Vector2 mousePosition = new Vector2(-1f, -1f);

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
