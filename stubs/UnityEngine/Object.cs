// Stand-in for Unity's UnityEngine.Object (no renderer, no physics simulation): names, ids, the "destroyed
// equals null" comparison, Destroy at the end of the frame, Instantiate as Unity clones, Find/DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int count;
		readonly int id = ++count;
		internal bool destroyed;
		public virtual string name { get; set; }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
		public override int GetHashCode() => id;
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.pending.Add((obj, Engine.time + t)); }
		public static void DontDestroyOnLoad(Object obj) { if (obj is Component c) obj = c.gameObject; if (obj is GameObject g) g.keep = true; }
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, true, position, rotation);

		// A GameObject (or a Component's GameObject) with its whole hierarchy, as Unity clones it.
		static T Instantiate<T>(T original, Transform parent, bool place, Vector3 pos, Quaternion rot) where T : Object
		{
			GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			Engine.hold++;
			try
			{
				clone = Build(src, map);
				clone.name = src.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, false);
				if (place) { clone.transform.position = pos; clone.transform.rotation = rot; }
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform))
						CopyFields(c, pair.Value, map);
			}
			finally { Engine.hold--; }
			Engine.SyncTree(clone);
			return (T)map[original];
		}

		// The objects and components of the hierarchy, with fresh instances (their own field initializers run).
		static GameObject Build(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
			g.active = src.active;
			Transform s = src.transform, d = g.transform;
			d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
			map[src] = g;
			map[s] = d;
			foreach (Component c in src.comps)
				if (!(c is Transform))
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					if (c is Behaviour b) ((Behaviour)n).en = b.en;
					g.Attach(n);
					map[c] = n;
				}
			foreach (Transform child in s.kids)
				Build(child.gameObject, map).transform.SetParent(d, false);
			return g;
		}

		// Serialized fields as Unity's serializer sees them: public or [SerializeField], not static/readonly/[NonSerialized].
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Copy(f.GetValue(src), map, out object v))
						f.SetValue(dst, v);
		}

		// Values as the clone gets them: Objects of the original hierarchy remapped, arrays and lists copied,
		// [Serializable] classes deep-copied; anything else unserialized (false: the clone keeps its own value).
		static bool Copy(object v, Dictionary<object, object> map, out object r)
		{
			r = v;
			Type t = v?.GetType();
			if (v is Object o) r = map.TryGetValue(o, out object m) ? m : o;
			else if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { Copy(a.GetValue(i), map, out object e); n.SetValue(e, i); }
				r = n;
			}
			else if (v is IList l && t.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object x in l) { Copy(x, map, out object e); n.Add(e); }
				r = n;
			}
			else if (t != null && !t.IsValueType && t != typeof(string))
			{
				if (!t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate) return false;
				r = Activator.CreateInstance(t, true);
				CopyFields(v, r, map);
			}
			return true;
		}
	}
}
