// Stand-in for the engine's player loop: messages by name, the frame order, coroutines, Time and destruction.
// Engine is the host's handle on it (not an engine type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Transform> roots = new List<Transform>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		internal static int loading;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static IEnumerable<GameObject> AllGameObjects => objects.ToArray();
		public static IEnumerable<GameObject> RootObjects => roots.Select(r => r.gameObject).ToArray();
		public static bool QuitRequested { get; internal set; }
		public static event Action<string> Log;
		internal static void Write(string s) => Log?.Invoke(s);

		// Forget every object and all time: a fresh start of the program (PlayerPrefs stay on disk).
		public static void Reset()
		{
			PlayerPrefs.Save();
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
			loading = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			PlayerPrefs.Reload();
		}

		// Builds objects without waking them (as the engine loads a scene), then wakes what is active.
		public static void Load(Action build)
		{
			loading++;
			try { build(); }
			finally { loading--; }
			foreach (var root in roots.ToArray()) Activate(root.gameObject);
		}

		static MethodInfo Message(Type type, string name, int args)
		{
			if (messages.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return messages[(type, name)] = m;
		}

		internal static bool Has(MonoBehaviour b, string name) => Message(b.GetType(), name, 0) != null;

		internal static void Send(Component c, string name, params object[] args)
		{
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			var m = Message(b.GetType(), name, args.Length);
			if (m == null) return;
			object r;
			try { r = m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
			if (r is IEnumerator e2 && b.go.activeInHierarchy) b.StartCoroutine(e2);
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabledField && !b.onEnableSent && !b.destroyed && b.go.activeInHierarchy)
			{
				b.onEnableSent = true;
				Send(b, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			go.awoken = true;
			foreach (var c in go.components.ToArray()) Wake(c);
			foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is Behaviour b && b.onEnableSent)
				{
					b.onEnableSent = false;
					StopAll(b);
					Send(b, "OnDisable");
				}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void SetEnabledState(Behaviour b, bool on)
		{
			if (on) Wake(b);
			else if (b.onEnableSent)
			{
				b.onEnableSent = false;
				Send(b, "OnDisable");
			}
		}

		static void StopAll(Behaviour b)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == b) co.Stop();
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				var t = go.transform;
				t.destroyed = true;
				if (t.parent != null) t.parent.children.Remove(t); else roots.Remove(t);
				objects.Remove(go);
				go.destroyed = true;
			}
			else if (o is Component c)
			{
				if (c is Transform && !c.go.destroyed) { DestroyNow(c.go); return; }
				if (c is Behaviour b)
				{
					if (b.onEnableSent) { b.onEnableSent = false; StopAll(b); Send(b, "OnDisable"); }
					StopAll(b);
					if (b.awoken) Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
			else o.destroyed = true;
		}

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabledField && b.awoken && b.go.activeInHierarchy;

		static void Call(string message)
		{
			foreach (var b in behaviours.ToArray())
				if (Runs(b) && b.started) Send(b, message);
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (var co in coroutines.ToArray())
				if (!co.done && ready(co)) co.Step();
			coroutines.RemoveAll(c => c.done);
		}

		// One frame, in the engine's order.
		public static void Frame()
		{
			Time.Advance();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Call("FixedUpdate");
				Resume(c => c.waitFixed);
				Time.inFixedStep = false;
			}
			foreach (var b in behaviours.ToArray())
				if (Runs(b) && !b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			Call("Update");
			Resume(c => c.Ready());
			Call("LateUpdate");
			Resume(c => c.waitEndOfFrame);
			foreach (var d in destroyQueue.ToArray())
				if (d.time <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.obj);
				}
			SceneManager.EndOfFrame();
			Input.EndFrame();
			PlayerPrefs.Flush();
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds * 60));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void SendAll(string message, params object[] args)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.go.activeInHierarchy && b.enabledField) Send(b, message, args);
		}
	}

	public static class Time
	{
		public const float frameTime = 1f / 60f;
		static float realTime;
		internal static bool inFixedStep;
		public static float time { get; private set; }
		public static float unscaledTime => realTime;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// Every frame is exactly 1/60 s here, so deltaTime is 1/60 times timeScale (or
		/// fixedDeltaTime inside a fixed step); in Unity it follows the measured length of each
		/// frame.
		/// </summary>
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameTime * timeScale;
		public static float unscaledDeltaTime => frameTime;
		/// <summary>
		/// This stub advances it only by 1/60 s per Frame call, whereas Unity follows the wall
		/// clock.
		/// </summary>
		public static float realtimeSinceStartup => realTime;
		public static int frameCount { get; private set; }
		internal static void Advance()
		{
			frameCount++;
			time += frameTime * timeScale;
			realTime += frameTime;
		}
		internal static void Reset()
		{
			time = realTime = fixedTime = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// This stub reports only 0 or 1; Unity reports progress in between and holds at 0.9 while
		/// allowSceneActivation is false.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public bool allowSceneActivation = true;
		/// <summary>
		/// Adding a handler after Complete does nothing in this stub, whereas in Unity a handler
		/// added to an already finished operation is called at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete()
		{
			isDone = true;
			completed?.Invoke(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal bool done, waitFixed, waitEndOfFrame;
		int waitFrame = -1;
		float waitUntil = -1;
		Coroutine waitCoroutine;
		AsyncOperation waitAsync;
		internal IEnumerator Routine { get; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			Routine = routine;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
		}

		internal bool Ready()
		{
			if (waitFixed || waitEndOfFrame) return false;
			if (waitCoroutine != null) return waitCoroutine.done;
			if (waitAsync != null) return waitAsync.isDone;
			if (waitUntil >= 0) return Time.time + 1e-5f >= waitUntil;
			return Time.frameCount > waitFrame;
		}

		internal void Step()
		{
			waitFixed = waitEndOfFrame = false;
			waitCoroutine = null;
			waitAsync = null;
			waitUntil = -1;
			while (!done && stack.Count > 0)
			{
				if (owner.destroyed || !owner.go.activeInHierarchy) { Stop(); return; }
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					continue;
				}
				switch (top.Current)
				{
					case Coroutine c:
						if (c.done) continue;
						waitCoroutine = c;
						return;
					case CustomYieldInstruction cy:
						if (!cy.keepWaiting) continue;
						stack.Push(cy);
						waitFrame = Time.frameCount;
						return;
					case IEnumerator e:
						stack.Push(e);
						continue;
					case WaitForSeconds w:
						waitUntil = Time.time + w.seconds;
						return;
					case WaitForFixedUpdate _:
						waitFixed = true;
						return;
					case WaitForEndOfFrame _:
						waitEndOfFrame = true;
						return;
					case AsyncOperation a:
						if (a.isDone) continue;
						waitAsync = a;
						return;
					default:
						waitFrame = Time.frameCount;
						return;
				}
			}
			done = true;
		}
	}
}
