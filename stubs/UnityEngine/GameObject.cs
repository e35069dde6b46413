// Stand-in for Unity's GameObject (no renderer, no physics simulation): a node of the hierarchy with its
// components, active state, tag and layer; component lookup, AddComponent, SendMessage, find by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, keep, isAsset = Engine.assetDepth > 0;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(transform = new Transform());
			if (!isAsset) Engine.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.p == null || transform.p.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.SyncTree(this);
		}
		/// <summary>
		/// The tag is never checked against a list of defined tags, so an unknown tag gives null
		/// here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string t) => Engine.objects.FirstOrDefault(g => g.tag == t && g.activeInHierarchy);

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			Collect(this, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(GameObject g, bool all, List<T> r)
		{
			if (!all && !g.activeInHierarchy) return;
			r.AddRange(g.comps.OfType<T>());
			foreach (Transform k in g.transform.kids) Collect(k.gameObject, all, r);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform t = transform; t != null; t = t.p)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.comps) if (c is T r) return r;
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent q in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in q.types)
					if (GetComponent(need) == null) AddComponent(need);
			var c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			return c;
		}
		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour b)
			{
				if (!isAsset) Engine.behaviours.Add(b);
				Engine.Sync(b);
			}
		}

		// Every method of that name (private too) on the object's scripts, disabled ones included, as Unity does;
		// no receiver is an error.
		public void SendMessage(string method, object value = null)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>().ToArray())
					got |= Engine.Call(b, method, value);
			// Unity logs an error for a message with no receiver and carries on; this stub throws
			// instead.
			if (!got)
				throw new MissingMethodException(name + " has no " + method);
		}
	}
}
