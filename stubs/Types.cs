// Stand-in for the Godot 4 engine: resources, input events, maths types and attributes, with
// only the members that src/, stubs/ and example/ call.
using System;
using System.Globalization;

namespace Godot
{
	public class Resource : GodotObject
	{
		public string ResourceName { get; set; } = "";
	}

	public class Texture2D : Resource { }
	public class AudioStreamMP3 : Resource { }

	// Stands for a saved scene: the start hands it the code that builds a fresh copy.
	public class PackedScene : Resource
	{
		readonly Func<Node> build;
		public PackedScene(Func<Node> build) { this.build = build; }
		public Node Instantiate() => build();
		public T Instantiate<T>() where T : class => (T)(object)build();
	}

	public class InputEvent : Resource { }

	public enum MouseButton { None, Left, Right, Middle }

	public class InputEventMouseButton : InputEvent
	{
		public MouseButton ButtonIndex { get; set; }
		public bool Pressed { get; set; }
	}

	public struct Vector2
	{
		public float X, Y;
		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 Zero => new(0, 0);
		public static Vector2 One => new(1, 1);
		public static Vector2 Right => new(1, 0);
		public static Vector2 Down => new(0, 1);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator *(Vector2 v, float s) => new(v.X * s, v.Y * s);

		public static Vector2 FromAngle(float angle) => new(MathF.Cos(angle), MathF.Sin(angle));
		public float Angle() => MathF.Atan2(Y, X);
		public float DistanceTo(Vector2 to) => MathF.Sqrt((X - to.X) * (X - to.X) + (Y - to.Y) * (Y - to.Y));
		public Vector2 Lerp(Vector2 to, float weight) => this + (to - this) * weight;
		/// <summary>
		/// Rounds each coordinate to at most one decimal, so (12.345, 2) prints (12.3, 2); Godot's
		/// own ToString keeps more digits.
		/// </summary>
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#})", X, Y);
	}

	public struct Vector2I
	{
		public int X, Y;
		public Vector2I(int x, int y) { X = x; Y = y; }
		public override string ToString() => $"({X}, {Y})";
	}

	public struct Color
	{
		public float R, G, B, A;
		public Color(float r, float g, float b, float a = 1) { R = r; G = g; B = b; A = a; }
		public Color Lerp(Color to, float weight) =>
			new(R + (to.R - R) * weight, G + (to.G - G) * weight, B + (to.B - B) * weight, A + (to.A - A) * weight);
	}

	public struct Rect2
	{
		public Vector2 Position, Size;
		public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
	}

	public static class Mathf
	{
		public static float Abs(float s) => Math.Abs(s);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	[AttributeUsage(AttributeTargets.Delegate)] public class SignalAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class ExportAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class GlobalClassAttribute : Attribute { }
}

namespace Godot.Collections
{
	public class Array<T> : System.Collections.Generic.List<T>
	{
		public Array() { }
		public Array(System.Collections.Generic.IEnumerable<T> items) : base(items) { }
	}
}
