// Stand-in for the Godot 4 engine: objects, nodes, the scene tree with its frame loop, the
// viewport and tweens, in a plain form (no drawing) so that src/ runs without the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
	public class GodotObject
	{
		internal bool freed;

		public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.freed;

		// Raises the event that stubs/Signals.cs declares for the signal.
		public void EmitSignal(string signal, params object[] args)
		{
			var field = GetType().GetField(signal, BindingFlags.Instance | BindingFlags.NonPublic);
			(field?.GetValue(this) as Delegate)?.DynamicInvoke(args);
		}
	}

	public class Node : GodotObject
	{
		public string Name;
		internal Node parent;
		internal readonly List<Node> children = new();
		internal SceneTree tree;
		bool ready;
		readonly HashSet<string> groups = new();

		public Node() { Name = GetType().Name; }

		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }
		public virtual void _Input(InputEvent @event) { }
		internal virtual void Tick(double delta) { }

		public bool IsInsideTree() => tree != null;
		public Node GetParent() => parent;
		public T GetParent<T>() where T : class => parent as T;
		public Godot.Collections.Array<Node> GetChildren() => new(children);
		public void AddToGroup(string group) => groups.Add(group);
		public bool IsInGroup(string group) => groups.Contains(group);
		public IEnumerable<string> GetGroups() => groups;

		public T GetNode<T>(string path) where T : class
		{
			Node node = this;
			foreach (var name in path.Split('/'))
				node = node.children.FirstOrDefault(c => c.Name == name) ?? throw new InvalidOperationException($"{Name}: no node {path}");
			return (T)(object)node;
		}

		// A child added under a node in the tree enters it and is readied at once.
		public void AddChild(Node child)
		{
			child.parent = this;
			children.Add(child);
			if (tree == null) return;
			child.Enter(tree);
			child.ReadyAll();
		}

		/// <summary>
		/// A node outside the tree has no tree here, so QueueFree does nothing and the node is
		/// never freed, unlike Godot, which frees a queued node whether or not it is in the tree.
		/// </summary>
		public void QueueFree() => tree?.freeQueue.Add(this);

		public Tween CreateTween()
		{
			var tween = new Tween { owner = this };
			tree.tweens.Add(tween);
			return tween;
		}

		internal IEnumerable<Node> Subtree() => children.ToArray().SelectMany(c => c.Subtree()).Prepend(this);

		void Enter(SceneTree t)
		{
			tree = t;
			foreach (var child in children) child.Enter(t);
		}

		void ReadyAll()
		{
			foreach (var child in children.ToArray()) child.ReadyAll();
			if (ready) return;
			ready = true;
			_Ready();
		}

		internal void Leave()
		{
			parent?.children.Remove(this);
			parent = null;
			foreach (var node in Subtree()) node.tree = null;
		}
	}

	public class Viewport : Node
	{
		public Vector2 Size = new(1152, 648);
		Vector2 mouse;

		public Vector2 GetMousePosition() => mouse;
		public void WarpMouse(Vector2 position) => mouse = position;

		// Godot's order: _Input of every node, last first, then the InputEvent signal of each
		// area under the mouse.
		public void PushInput(InputEvent @event)
		{
			foreach (var node in Subtree().Reverse().ToArray()) node._Input(@event);
			foreach (var area in Subtree().OfType<Area2D>().Where(a => a.Contains(mouse)).ToArray())
				area.RaiseInputEvent(this, @event);
		}
	}

	public class SceneTree
	{
		/// <summary>
		/// Every frame passes exactly this delta to Tick, _Process and tweens, unlike Godot, which
		/// passes the time measured since the last frame.
		/// </summary>
		public const double FrameTime = 1.0 / 60;
		public readonly Viewport Root = new() { Name = "root" };
		internal readonly List<Tween> tweens = new();
		internal readonly List<Node> freeQueue = new();
		readonly HashSet<Area2D> areas = new();

		public SceneTree()
		{
			Root.tree = this;
		}

		// One frame: areas, timers, _Process in tree order, tweens, then queued frees.
		public void Frame()
		{
			UpdateAreas();
			var nodes = Root.Subtree().ToArray();
			foreach (var node in nodes) node.Tick(FrameTime);
			foreach (var node in nodes) if (node.IsInsideTree()) node._Process(FrameTime);
			foreach (var tween in tweens.ToArray())
			{
				if (!GodotObject.IsInstanceValid(tween.owner) || tween.Advance(FrameTime)) tweens.Remove(tween);
			}
			var leaving = freeQueue.Where(n => n.IsInsideTree()).Distinct().ToArray();
			freeQueue.Clear();
			foreach (var node in leaving) node.Leave();
			if (leaving.Length > 0) UpdateAreas();
			foreach (var node in leaving.SelectMany(n => n.Subtree())) node.freed = true;
		}

		// An area out of the tree has no overlaps and no mouse over it, so leaving ends them.
		void UpdateAreas()
		{
			var inTree = Root.Subtree().OfType<Area2D>().ToArray();
			areas.UnionWith(inTree);
			var mouse = Root.GetMousePosition();
			foreach (var area in areas.ToArray())
			{
				var now = area.IsInsideTree() && area.Monitoring
					? inTree.Where(b => b != area && b.Monitorable && b.GlobalPosition.DistanceTo(area.GlobalPosition) <= b.Radius + area.Radius).ToHashSet()
					: new HashSet<Area2D>();
				area.Update(now, area.IsInsideTree() && area.Contains(mouse));
				if (!area.IsInsideTree()) areas.Remove(area);
			}
		}
	}

	public class Tween : GodotObject
	{
		public enum EaseType { In, Out, InOut, OutIn }
		public enum TransitionType { Linear, Sine, Quint, Quart, Quad, Expo, Elastic, Cubic, Circ, Bounce, Back, Spring }

		public event Action Finished;
		internal Node owner;
		readonly List<(GodotObject target, PropertyInfo property, object final, double duration)> steps = new();
		int step;
		double elapsed;
		object start;

		// "global_position" moves GlobalPosition, and so on; easing is taken as linear.
		public void TweenProperty(GodotObject target, string property, object finalVal, double duration)
		{
			var name = string.Concat(property.Split('_').Select(w => char.ToUpper(w[0]) + w[1..]));
			steps.Add((target, target.GetType().GetProperty(name), finalVal, duration));
		}

		/// <summary>
		/// The ease and transition arguments are ignored here, unlike Godot, where they shape how
		/// the tweened value moves between start and end.
		/// </summary>
		public Tween SetEase(EaseType ease) => this;
		public Tween SetTrans(TransitionType trans) => this;

		internal bool Advance(double delta)
		{
			var (target, property, final, duration) = steps[step];
			if (elapsed == 0) start = property.GetValue(target);
			elapsed += delta;
			var weight = (float)Math.Min(1, elapsed / duration);
			property.SetValue(target, start switch
			{
				Vector2 v => v.Lerp((Vector2)final, weight),
				float f => f + ((float)final - f) * weight,
				Color c => c.Lerp((Color)final, weight),
				_ => final,
			});
			if (weight < 1) return false;
			elapsed = 0;
			if (++step < steps.Count) return false;
			Finished?.Invoke();
			return true;
		}
	}
}
