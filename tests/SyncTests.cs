using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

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
	/// For every networked part: its object takes a state of distinct values of the written types and is synced;
	/// the room service's copy (the selected hook's id replayed from the buffered RPC) must write back that state
	/// (four rounds, so any two bools differ in one of them).
	/// </summary>
	[Fact]
	public void EveryPartsCopyReadsBackWhatItWasSent()
	{
		StartGame();
		Run("click Slot0/Item");
		HashSet<Type> done = new HashSet<Type>();
		GameObject[] objects = new[] { Find("Player"), Find("Shark") }.Concat(new[] { "Items/ItemBox" }.Concat(Catalog.Buildables.Select(p => p.itemName))
			.Select(n => PhotonNetwork.Instantiate("Prefabs/" + n, new Vector3(100, 0, 100), Quaternion.identity, 0))).ToArray();
		Engine.Frame();
		foreach (GameObject go in objects)
		{
			IPunObservable[] parts = Parts(go);
			if (parts.All(p => done.Contains(p.GetType())))
				continue;
			done.UnionWith(parts.Select(p => p.GetType()));
			object[][] shapes = parts.Select(Write).ToArray();
			Assert.DoesNotContain(shapes, shape => shape.Length == 0);
			go.name = "Synced";
			for (int round = 0; round < 4; round++)
			{
				object[][] states = shapes.Select(shape => shape.Select((v, n) => v is bool ? (object)((n >> round & 1) == 1) : v is int ? n + 1 + round
					: v is float ? (object)((n + 1 + round) / 32f) : "s" + n + round).ToArray()).ToArray();
				for (int i = 0; i < parts.Length; i++)
					Read(parts[i], states[i]);
				string sent = "[" + string.Join(", ", states.SelectMany(s => s).Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))) + "]";
				Assert.Equal("synced Synced: wrote " + sent + "; copy wrote " + sent, Run("sync Synced"));
			}
			go.name = "Done";
		}
		Type[] all = typeof(Hook).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IPunObservable).IsAssignableFrom(t)).ToArray();
		Assert.Equal(all.OrderBy(t => t.Name), done.OrderBy(t => t.Name));
	}

	/// <summary>The copy is started before it reads, as a client's copy is: a woman's animator is set up in Start.</summary>
	[Fact]
	public void AWomansCopyReadsBackTheSame()
	{
		Register();
		LogIn();
		Run("click Woman", "type RoomName MyRaft", "click Create");
		string[] writes = Run("sync Player").Split("; copy wrote ");
		Assert.Equal(writes[0].Substring("synced Player: wrote ".Length), writes[1]);
	}
}
