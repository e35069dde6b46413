// Stand-in for Unity's UnityEvent/UnityAction: runtime listeners plus the persistent calls that the
// editor saves with a scene or prefab (target object, method name, optional constant argument).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
		public bool hasArgument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string methodName) => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

		public void AddPersistentListener(Object target, string methodName, object arg) => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = arg, hasArgument = true });

		// A call whose target was destroyed is skipped; a method taking no argument may serve any event.
		protected void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall c in persistentCalls.ToArray())
			{
				if (c.target == null) continue;
				object[] a = c.hasArgument ? new[] { c.argument } : args;
				MethodInfo m = Find(c.target.GetType(), c.methodName, a) ?? Find(c.target.GetType(), c.methodName, a = new object[0]);
				if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.methodName);
				m.Invoke(c.target, a);
			}
		}

		static MethodInfo Find(Type t, string name, object[] args)
		{
			for (; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] p = m.GetParameters();
					if (m.Name != name || p.Length != args.Length) continue;
					bool ok = true;
					for (int i = 0; i < p.Length; i++)
						ok &= args[i] == null ? !p[i].ParameterType.IsValueType : p[i].ParameterType.IsInstanceOfType(args[i]);
					if (ok) return m;
				}
			return null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] private List<UnityAction> calls = new List<UnityAction>();
		List<UnityAction> Calls => calls ??= new List<UnityAction>();
		public void AddListener(UnityAction call) => Calls.Add(call);
		/// <summary>
		/// There is no RemoveListener for a single call here, unlike Unity's UnityEvent.
		/// </summary>
		public void RemoveAllListeners() => Calls.Clear();
		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction a in Calls.ToArray()) a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] private List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();
		/// <summary>
		/// This one has neither RemoveListener nor RemoveAllListeners, unlike Unity's
		/// UnityEvent&lt;T0&gt;.
		/// </summary>
		public void AddListener(UnityAction<T0> call) => Calls.Add(call);
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (UnityAction<T0> a in Calls.ToArray()) a(arg0);
		}
	}
}
