// Stands in for Photon PUN (Photon, PhotonNetwork, PhotonView, ExitGames.Client.Photon.Hashtable):
// one in-process room service, no networking. Remote rooms and players are made by the host.
using System;
using System.Collections;
using System.Collections.Generic;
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
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)
			return;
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
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null || room == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources, or not in a room");
			return null;
		}
		// Set on the prefab while cloning so the clone's Awake sees its id and owner, then put back.
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView v in views)
		{
			v.viewID = ++lastViewId;
			v.ownerId = player.ID;
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView v in views)
			v.viewID = v.ownerId = 0;
		return go;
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
