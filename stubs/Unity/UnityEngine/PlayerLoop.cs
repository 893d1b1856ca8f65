// Stand-in for the Unity engine (the host program): the frame loop, coroutines and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static int pendingRequests;

		// One frame: Start once, coroutines, scene activation, then an OnGUI pass.
		public static void Frame()
		{
			Time.time += 1f / 30;
			foreach (var mb in Live().Where(mb => !mb.started).ToList())
			{
				mb.started = true;
				mb.Call("Start");
			}
			foreach (var mb in Live().ToList())
				foreach (var routine in mb.routines.ToList())
					routine.Step();
			AsyncOperation.Advance();
			GUI.BeginPass();
			foreach (var mb in Live().ToList())
				if (mb.started && !mb.destroyed) mb.Call("OnGUI");
			GUI.EndPass();
			if (pendingRequests > 0) Thread.Sleep(1);
		}

		// True while a component waits for Start, or a coroutine on a request, a scene load, the next frame or a short wait.
		public static bool Busy
		{
			get { return AsyncOperation.loading != null || Live().Any(mb => !mb.started || mb.routines.Any(r => r.Busy)); }
		}

		// Runs frames until nothing waits on a request or a scene load.
		public static void RunUntilIdle(int maxFrames = 5000)
		{
			int frames = 0;
			do { Frame(); frames++; } while (Busy && frames < maxFrames);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return GameObject.scene.ToList().Where(go => go.activeSelf).SelectMany(go => go.components.OfType<MonoBehaviour>().ToList());
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float waitUntil;
		internal bool done;

		internal Coroutine(IEnumerator routine) { stack.Push(routine); }

		bool Waiting
		{
			get
			{
				switch (wait)
				{
					case WaitForSeconds _: return Time.time < waitUntil;
					case WWW www: return !www.isDone;
					case AsyncOperation op: return !op.isDone;
					case Coroutine c: return !c.done;
					default: return false;
				}
			}
		}

		internal bool Busy
		{
			get
			{
				if (done) return false;
				if (wait is Coroutine c) return c.done || c.Busy;
				return !(wait is WaitForSeconds) || waitUntil - Time.time <= 2;
			}
		}

		internal void Step()
		{
			while (!done && !Waiting)
			{
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError(e);
					moved = false;
					stack.Clear();
				}
				wait = null;
				if (!moved)
				{
					if (stack.Count > 0) stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				wait = top.Current;
				if (wait is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal static AsyncOperation loading;
		internal Scene scene;
		public float progress;
		public bool allowSceneActivation = true;
		public bool isDone;

		internal static void Advance()
		{
			var op = loading;
			if (op == null) return;
			if (op.progress < 0.9f)
				op.progress = Math.Min(0.9f, op.progress + 0.3f);
			else if (op.allowSceneActivation)
			{
				loading = null;
				op.scene.Activate();
				op.progress = 1;
				op.isDone = true;
			}
		}
	}

	// A scene: its index, its name and the components of its root objects (scene files are not written).
	public sealed class Scene
	{
		internal static readonly List<Scene> table = new List<Scene>();
		internal int index;
		internal string name;
		internal Type[] components;

		internal void Activate()
		{
			foreach (var go in GameObject.scene.Where(go => !go.kept).ToList())
				Object.Destroy(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			Debug.Log("Scene loaded: " + index + " " + name);
			foreach (var type in components)
				new GameObject(type.Name).AddComponent(type);
		}
	}
}
