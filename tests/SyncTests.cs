using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SyncTests : Harness
{
	static object[] Write(IPunObservable part)
	{
		PhotonStream s = new PhotonStream(true, null);
		part.OnPhotonSerializeView(s, new PhotonMessageInfo());
		return s.ToArray();
	}

	static void Read(IPunObservable part, object[] data)
	{
		part.OnPhotonSerializeView(new PhotonStream(false, data), new PhotonMessageInfo());
	}

	static IPunObservable[] Parts(GameObject go) => go.GetComponentsInChildren<MonoBehaviour>(true).OfType<IPunObservable>().ToArray();

	/// <summary>
	/// For every networked part: a state of distinct values of the written types is read into one copy;
	/// what it writes must be that state, and so must a second copy's write after reading it (four
	/// rounds, so any two bools differ in one of them).
	/// </summary>
	[Fact]
	public void EveryPartReadsBackWhatItWrote()
	{
		StartGame();
		HashSet<Type> done = new HashSet<Type>();
		string[] paths = new[] { "Player", "Shark", "Prefabs/Items/ItemBox" }.Concat(Catalog.Buildables.Select(p => "Prefabs/" + p.itemName)).ToArray();
		foreach (string path in paths)
		{
			GameObject prefab = Resources.Load(path) as GameObject;
			if (Parts(prefab).All(p => done.Contains(p.GetType())))
				continue;
			GameObject a = Object.Instantiate(prefab), b = Object.Instantiate(prefab);
			Engine.Frame();
			foreach (Hook h in a.GetComponentsInChildren<Hook>().Concat(b.GetComponentsInChildren<Hook>()))
				h.HookID = 2;
			IPunObservable[] pa = Parts(a), pb = Parts(b);
			for (int i = 0; i < pa.Length; i++)
			{
				if (!done.Add(pa[i].GetType()))
					continue;
				object[] shape = Write(pa[i]);
				Assert.NotEmpty(shape);
				for (int round = 0; round < 4; round++)
				{
					object[] state = shape.Select((v, n) => v is bool ? (object)((n >> round & 1) == 1) : v is int ? n + 1 + round
						: v is float ? (object)((n + 1 + round) / 32f) : "s" + n + round).ToArray();
					Read(pa[i], state);
					object[] sent = Write(pa[i]);
					Read(pb[i], sent);
					Assert.Equal(state, sent);
					Assert.Equal(state, Write(pb[i]));
				}
			}
		}
		Type[] all = typeof(Hook).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IPunObservable).IsAssignableFrom(t)).ToArray();
		Assert.Equal(all.OrderBy(t => t.Name), done.OrderBy(t => t.Name));
	}
}
