// Stand-in for Unity's player loop (no renderer, no physics simulation): the host runs frames; scripts get
// their messages (found by reflection, private too), coroutines, Invoke and end-of-frame Destroy as in Unity.
// A script's exception is logged with Debug.LogError and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 0.02f;
		public static event Action FrameEnded;
		internal static double time, fixedTime;
		internal static int frame, hold, assetDepth;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour b, string m, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static readonly List<(Object o, double at)> pending = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		static bool Due(double at) => at <= time + 1e-6;

		public static void Frame()
		{
			frame++;
			double now = time + FrameTime * Time.timeScale;
			time = now;
			Starts();
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedTime + Time.fixedDeltaTime <= now + 1e-6)
			{
				time = fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			time = now;
			Time.deltaTime = FrameTime * Time.timeScale;
			Starts();
			Each("Update");
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.frame != frame && (c.wait == null || c.wait.done) && Due(c.wake)) Step(c);
			foreach (var i in invokes.ToArray())
				if (Due(i.at) && invokes.Remove(i)) Call(i.b, i.m);
			Each("LateUpdate");
			foreach (var d in pending.ToArray())
				if (Due(d.at) && pending.Remove(d)) Kill(d.o);
			FrameEnded?.Invoke();
		}

		public static void Advance(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); n > 0; n--) Frame();
		}

		public static void Quit() { foreach (MonoBehaviour b in behaviours.ToArray()) if (b.on) Call(b, "OnApplicationQuit"); }

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) Kill(g);
			objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); pending.Clear();
			time = fixedTime = 0;
			frame = hold = assetDepth = 0;
			Time.timeScale = 1;
			Time.deltaTime = 0;
			PlayerPrefs.Reload();
		}

		public static T Asset<T>(Func<T> build)
		{
			assetDepth++;
			try { return build(); }
			finally { assetDepth--; }
		}

		public static void Loading(Action build)
		{
			hold++;
			try { build(); }
			finally { hold--; }
			foreach (GameObject g in objects.ToArray()) SyncTree(g, false);
		}

		internal static void Starts(IEnumerable<MonoBehaviour> some = null) { foreach (MonoBehaviour b in (some ?? behaviours).ToArray()) if (b.on && !b.started) { b.started = true; Call(b, "Start"); } }
		static void Each(string m) { foreach (MonoBehaviour b in behaviours.ToArray()) if (b.on && b.started) Call(b, m); }

		// Calls the first method of that name (0 or 1 parameter, any access) up the type chain; false if none.
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			Type t = b.GetType();
			if (!methods.TryGetValue((t, name), out MethodInfo m))
			{
				for (Type k = t; m == null && k != null; k = k.BaseType)
					m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length < 2);
				methods[(t, name)] = m;
			}
			if (m == null) return false;
			try
			{
				if (m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null) is IEnumerator e)
					b.StartCoroutine(e);
			}
			catch (Exception e) { Debug.LogError(e); }
			return true;
		}

		// Runs a coroutine to its next yield: null (and anything unknown) waits a frame, WaitForSeconds scaled
		// time, a Coroutine its end; a yielded IEnumerator runs nested.
		internal static void Step(Coroutine c)
		{
			c.frame = frame;
			c.wait = null;
			c.wake = 0;
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator n) { c.stack.Push(n); continue; }
				if (y is WaitForSeconds w) c.wake = time + w.seconds;
				else if (y is Coroutine o && !o.done) c.wait = o;
				return;
			}
			c.done = true;
			routines.Remove(c);
			foreach (Coroutine w in routines.ToArray()) if (w.wait == c) Step(w);
		}

		// Brings a script in line with its object's state: Awake the first time it is active in the hierarchy,
		// then OnEnable/OnDisable as "active and enabled" changes. Nothing for assets or while held.
		internal static void Sync(MonoBehaviour b)
		{
			if (hold > 0 || b.destroyed || b.go.isAsset) return;
			bool act = b.go.activeInHierarchy;
			if (act && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
				act = b.go.activeInHierarchy;
			}
			if (!act) Stop(b);
			bool want = act && b.en && !b.destroyed;
			if (want != b.on)
			{
				b.on = want;
				Call(b, want ? "OnEnable" : "OnDisable");
			}
		}

		internal static void SyncTree(GameObject g, bool deep = true)
		{
			if (hold > 0 || g.destroyed) return;
			foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour b) Sync(b);
			if (deep) foreach (Transform k in g.transform.kids.ToArray()) SyncTree(k.gameObject);
		}

		internal static void Stop(MonoBehaviour b)
		{
			foreach (Coroutine c in routines) if (c.owner == b) c.done = true;
			routines.RemoveAll(c => c.done);
		}

		// Destroy taking effect: OnDisable, OnDestroy (if it was awake), then gone; a GameObject with its children.
		internal static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject g) { End(g); g.transform.p?.kids.Remove(g.transform); }
			else if (o is Component c) { if (c is Transform) return; Off(c); c.go.comps.Remove(c); }
			else o.destroyed = true;
		}

		static void End(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) Off(c);
			foreach (Transform k in g.transform.kids.ToArray()) End(k.gameObject);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void Off(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.on) { b.on = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
				Stop(b);
				behaviours.Remove(b);
				invokes.RemoveAll(i => i.b == b);
			}
			c.destroyed = true;
		}
	}
}
