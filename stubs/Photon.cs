// Stands in for Photon PUN (Photon, PhotonNetwork, PhotonView, ExitGames.Client.Photon.Hashtable):
// one in-process room service, no networking. Remote rooms and players are made by the host, and the host
// has the service do for another client what it would: make a remote player's objects, sync a view's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		private PhotonView view;
		public PhotonView photonView { get { if (view == null) view = GetComponent<PhotonView>(); return view; } }
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
	}
}

public class PunRPC : Attribute { }

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public struct PhotonMessageInfo { }

public enum PhotonTargets { All, MasterClient, AllBuffered }

public class PhotonStream
{
	private readonly List<object> data;
	private int read;
	public bool isWriting { get; private set; }

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		data = new List<object>(incomingData ?? new object[0]);
	}

	public void SendNext(object obj) { if (isWriting) data.Add(obj); }
	public object ReceiveNext() { return isWriting ? null : data[read++]; }
	public object[] ToArray() { return data.ToArray(); }
}

public class PhotonPlayer
{
	public string NickName;
	public int ID;
	public Hashtable CustomProperties = new Hashtable();

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (KeyValuePair<object, object> p in propertiesToSet)
			CustomProperties[p.Key] = p.Value;
	}
}

public class TypedLobby { }

public class RoomOptions
{
	public Hashtable CustomRoomProperties = new Hashtable();
}

public class Room
{
	public string Name;
	public Hashtable CustomProperties;
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal int lastId;
	internal readonly List<(int viewID, string methodName, object[] parameters)> buffered = new List<(int, string, object[])>();

	internal Room(string name, Hashtable properties, PhotonPlayer creator)
	{
		Name = name;
		CustomProperties = properties ?? new Hashtable();
		Add(master = creator);
	}

	internal void Add(PhotonPlayer p)
	{
		p.ID = ++lastId;
		players.Add(p);
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	public int ownerId; // 0: a scene object, held by the master client
	// Noted by PhotonNetwork.Instantiate: the prefab, the first view id of that instantiation and the observed parts.
	internal string prefabName;
	internal int instantiationId;
	internal IPunObservable[] observed;

	public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }
	public PhotonPlayer owner
	{
		get { return ownerId == 0 ? null : Array.Find(PhotonNetwork.playerList, p => p.ID == ownerId); }
	}

	private void Awake()
	{
		if (viewID == 0)
			viewID = ++PhotonNetwork.lastViewId;
	}

	public static PhotonView Find(int viewID)
	{
		return Array.Find(FindObjectsOfType<PhotonView>(), v => v.viewID == viewID);
	}

	// Runs here for the targets that include the local client; the other clients are not in this process.
	// A buffered one is kept in the room for those who get this view later.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.AllBuffered && PhotonNetwork.room != null)
			PhotonNetwork.room.buffered.Add((viewID, methodName, parameters));
		if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)
			return;
		Receive(methodName, parameters);
	}

	internal void Receive(string methodName, object[] parameters)
	{
		foreach (UnityEngine.MonoBehaviour b in GetComponents<UnityEngine.MonoBehaviour>())
			PhotonNetwork.Call(b, methodName, parameters);
	}
}

public static class PhotonNetwork
{
	private static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	internal static int lastViewId;
	public static bool connected { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer { ID = -1 };
	public static Room room { get; private set; }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static bool isMasterClient { get { return room != null && room.master == player; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
	public static PhotonPlayer[] otherPlayers { get { return room == null ? new PhotonPlayer[0] : room.players.FindAll(p => p != player).ToArray(); } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		connected = true;
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || room != null)
			return false;
		if (string.IsNullOrEmpty(roomName))
			roomName = Guid.NewGuid().ToString();
		if (rooms.ContainsKey(roomName))
		{
			Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
			return true;
		}
		rooms[roomName] = room = new Room(roomName, roomOptions == null ? null : roomOptions.CustomRoomProperties, player);
		Send("OnJoinedRoom");
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connected || room != null)
			return false;
		Room r;
		if (!rooms.TryGetValue(roomName ?? "", out r))
		{
			Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
			return true;
		}
		r.Add(player);
		room = r;
		Send("OnJoinedRoom");
		return true;
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (room == null)
			return false;
		Room r = room;
		room = null;
		Remove(r, player);
		player.ID = -1;
		Send("OnLeftRoom");
		return true;
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == player || !room.players.Contains(kickPlayer))
			return false;
		Remove(room, kickPlayer);
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return Instantiate(prefabName, position, rotation, player.ID, lastViewId + 1);
	}

	// The prefab made with its views numbered from firstId and owned by ownerId; each view notes the prefab, that first
	// id and its observed parts (the IPunObservable components on it and below it, short of another view).
	private static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int ownerId, int firstId)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null || room == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources, or not in a room");
			return null;
		}
		// Set on the prefab while cloning so the clone's Awake sees its id and owner, then put back.
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < views.Length; i++)
		{
			views[i].viewID = firstId + i;
			views[i].ownerId = ownerId;
		}
		lastViewId = Math.Max(lastViewId, firstId + views.Length - 1);
		GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView v in views)
			v.viewID = v.ownerId = 0;
		foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true))
		{
			v.prefabName = prefabName;
			v.instantiationId = firstId;
			v.observed = v.GetComponentsInChildren<IPunObservable>(true).Where(o => ((Component)o).GetComponentInParent<PhotonView>(true) == v).ToArray();
		}
		return go;
	}

	// As PUN: the view's owner or the master client takes the view's buffered RPCs out of the room.
	public static void RemoveRPCs(PhotonView targetPhotonView)
	{
		if (room != null && (targetPhotonView.isMine || isMasterClient))
			room.buffered.RemoveAll(r => r.viewID == targetPhotonView.viewID);
	}

	public static void Destroy(GameObject targetGo)
	{
		UnityEngine.Object.Destroy(targetGo);
	}

	// Host API: a room held by a remote player (whose NickName is the room's name).
	public static void AddRemoteRoom(string roomName, Hashtable customProperties)
	{
		rooms[roomName] = new Room(roomName, customProperties, new PhotonPlayer { NickName = roomName });
	}

	public static PhotonPlayer RemotePlayerJoins(string nickName)
	{
		PhotonPlayer p = new PhotonPlayer { NickName = nickName };
		room.Add(p);
		return p;
	}

	// Host API: what a remote player's PhotonNetwork.Instantiate makes on this client, owned by that player.
	public static GameObject RemoteInstantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		return Instantiate(prefabName, position, rotation, owner.ID, lastViewId + 1);
	}

	// Host API: what another client does with a view's state. The view's observed parts write one stream; that client's
	// copy (from the same prefab, with the same ids and owner, the view's buffered RPCs replayed to it, as a late joiner
	// gets them, and started) reads it and writes its own state back; then the copy goes. Returns both writes.
	public static object[][] Sync(PhotonView view)
	{
		if (view == null || view.prefabName == null)
			throw new InvalidOperationException("no view made by PhotonNetwork.Instantiate");
		object[] sent = Serialize(view.observed, null);
		PhotonPlayer local = player;
		player = new PhotonPlayer { ID = room.lastId + 1 }; // that client: neither the owner nor the master
		try
		{
			GameObject copy = Instantiate(view.prefabName, view.transform.position, view.transform.rotation, view.ownerId, view.instantiationId);
			PhotonView[] views = copy.GetComponentsInChildren<PhotonView>(true);
			PhotonView twin = Array.Find(views, v => v.viewID == view.viewID);
			foreach (var rpc in room.buffered.Where(r => r.viewID == view.viewID).ToArray())
				twin.Receive(rpc.methodName, rpc.parameters);
			Engine.Starts(copy.GetComponentsInChildren<UnityEngine.MonoBehaviour>(true));
			Serialize(twin.observed, sent);
			object[] back = Serialize(twin.observed, null);
			Engine.Kill(copy);
			return new[] { sent, back };
		}
		finally
		{
			player = local;
		}
	}

	// The parts write into a new stream, or read the incoming data.
	private static object[] Serialize(IPunObservable[] parts, object[] incoming)
	{
		PhotonStream stream = new PhotonStream(incoming == null, incoming);
		foreach (IPunObservable part in parts)
			part.OnPhotonSerializeView(stream, new PhotonMessageInfo());
		return stream.ToArray();
	}

	public static void RemotePlayerLeaves(string nickName)
	{
		Remove(room, room.players.Find(p => p != player && p.NickName == nickName));
	}

	public static void ResetService()
	{
		rooms.Clear();
		room = null;
		connected = false;
		player = new PhotonPlayer { ID = -1 };
	}

	private static void Remove(Room r, PhotonPlayer p)
	{
		r.players.Remove(p);
		if (r.players.Count == 0)
		{
			rooms.Remove(r.Name);
			return;
		}
		bool switched = r.master == p;
		if (switched)
			r.master = r.players[0];
		if (r != room)
			return;
		// The objects the player made go with it.
		foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
			if (v.ownerId == p.ID)
				UnityEngine.Object.Destroy(v.gameObject);
		if (switched)
			Send("OnMasterClientSwitched", r.master);
	}

	// Like Unity's SendMessage: to every live behaviour with a method of that name, private too.
	private static void Send(string methodName, object arg = null)
	{
		foreach (UnityEngine.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			if (b != null)
				Engine.Call(b, methodName, arg);
	}

	// A [PunRPC] method with the RPC's arguments; one without parameters is called without them.
	internal static void Call(UnityEngine.MonoBehaviour b, string methodName, object[] args)
	{
		foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			int n = m.GetParameters().Length;
			if (m.Name != methodName || n != 0 && n != args.Length || !m.IsDefined(typeof(PunRPC), true))
				continue;
			IEnumerator routine = m.Invoke(b, n == 0 ? null : args) as IEnumerator;
			if (routine != null)
				b.StartCoroutine(routine);
			return;
		}
	}
}
