// Stand-in for the Godot 4 engine: the 2D node types that src/ uses, doing their work in a plain
// form: no drawing, transforms by translation only, areas as circles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
		public int ZIndex { get; set; }
		public Color Modulate { get; set; } = new(1, 1, 1, 1);

		public Vector2 GetGlobalMousePosition() => tree.Root.GetMousePosition();
		public Rect2 GetViewportRect() => new(Vector2.Zero, tree.Root.Size);
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public float Rotation { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;

		// Offsets add up through Node2D parents; a plain Node parent starts afresh.
		public Vector2 GlobalPosition
		{
			get => parent is Node2D p ? p.GlobalPosition + Position : Position;
			set => Position = parent is Node2D p ? value - p.GlobalPosition : value;
		}

		/// <summary>
		/// Only adds the offset; Godot's ToGlobal also turns and scales it by the node's own
		/// rotation and scale.
		/// </summary>
		public Vector2 ToGlobal(Vector2 local) => GlobalPosition + local;
		public void LookAt(Vector2 point) => Rotation = (point - GlobalPosition).Angle();

		// The angle from the node's own facing, within ±π.
		public float GetAngleTo(Vector2 point)
		{
			float angle = (point - GlobalPosition).Angle() - Rotation;
			return MathF.Atan2(MathF.Sin(angle), MathF.Cos(angle));
		}
	}

	public class Sprite2D : Node2D
	{
		public Texture2D Texture { get; set; }
	}

	public class Label : CanvasItem
	{
		public string Text { get; set; } = "";
	}

	public class TileSet : Resource
	{
		public Vector2I TileSize = new(16, 16);
	}

	public class TileMapLayer : Node2D
	{
		public TileSet TileSet { get; set; } = new();

		public Vector2 MapToLocal(Vector2I cell) => new((cell.X + 0.5f) * TileSet.TileSize.X, (cell.Y + 0.5f) * TileSet.TileSize.Y);
	}

	public class Timer : Node
	{
		public double WaitTime { get; set; } = 1;
		public bool OneShot { get; set; }
		public bool Autostart { get; set; }
		public event Action Timeout;
		double timeLeft = -1;

		public double TimeLeft => Math.Max(timeLeft, 0);

		public void Start(double timeSec = -1)
		{
			if (timeSec > 0) WaitTime = timeSec;
			timeLeft = WaitTime;
		}

		public void Stop() => timeLeft = -1;

		public override void _Ready()
		{
			if (Autostart) Start();
		}

		internal override void Tick(double delta)
		{
			if (timeLeft < 0) return;
			timeLeft -= delta;
			if (timeLeft > 0) return;
			timeLeft = OneShot ? -1 : timeLeft + WaitTime;
			Timeout?.Invoke();
		}
	}

	public class AudioStreamPlayer2D : Node2D
	{
		// A stand-in sound lasts half a second.
		double left;
		public bool Playing => left > 0;
		public void Play() => left = 0.5;
		internal override void Tick(double delta) => left -= delta;
	}

	public class Area2D : Node2D
	{
		// Stands for the radius of the area's circle collision shape.
		public float Radius { get; set; } = 10;
		public bool Monitoring { get; set; } = true;
		public bool Monitorable { get; set; } = true;

		public event Action<Area2D> AreaEntered, AreaExited;
		public event Action MouseEntered, MouseExited;
		public event Action<Node, Godot.InputEvent, long> InputEvent;

		HashSet<Area2D> overlapping = new();
		bool mouseOver;

		public Godot.Collections.Array<Area2D> GetOverlappingAreas() => new(overlapping.Where(a => a.IsInsideTree()));

		internal bool Contains(Vector2 point) => GlobalPosition.DistanceTo(point) <= Radius;

		/// <summary>
		/// The shape index is always 0 here; Godot passes the index of the shape under the pointer.
		/// </summary>
		internal void RaiseInputEvent(Node viewport, Godot.InputEvent @event) => InputEvent?.Invoke(viewport, @event, 0);

		internal void Update(HashSet<Area2D> now, bool mouseNow)
		{
			var before = overlapping;
			overlapping = now;
			foreach (var area in before.Except(now)) AreaExited?.Invoke(area);
			foreach (var area in now.Except(before)) AreaEntered?.Invoke(area);
			if (mouseNow == mouseOver) return;
			mouseOver = mouseNow;
			(mouseNow ? MouseEntered : MouseExited)?.Invoke();
		}
	}
}
