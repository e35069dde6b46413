using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton of the lobby: the chosen skin, the connection and the rooms. The lobby's
/// buttons call its public methods; a copy in a reopened lobby passes them and its message text
/// on to the first instance.
/// </summary>
public class PhotonManager : PunBehaviour
{
	public static PhotonManager instance;

	/// <summary>1 the man, 0 the woman.</summary>
	public int HeroSkin { get; private set; }

	[SerializeField] private Text message;
	private string roomName = string.Empty;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			HeroSkin = 1;
			DontDestroyOnLoad(gameObject);
		}
		else
			instance.message = message;
	}

	private void Start()
	{
		if (!PhotonNetwork.connected)
			PhotonNetwork.ConnectUsingSettings("1.0");
	}

	public void SetSkin(int skin)
	{
		instance.HeroSkin = skin;
	}

	public void SetRoomName(string name)
	{
		instance.roomName = name;
	}

	public void CreateRoom()
	{
		SetPlayerProperties();
		RoomOptions options = new RoomOptions();
		options.CustomRoomProperties["map"] = FirebaseManager.instance.AuthId;
		options.CustomRoomProperties["name"] = instance.roomName;
		PhotonNetwork.CreateRoom(instance.roomName, options, null);
	}

	public void JoinRoom()
	{
		SetPlayerProperties();
		PhotonNetwork.JoinRoom(instance.roomName);
	}

	/// <summary>Building is granted by the master client in the admin panel.</summary>
	private void SetPlayerProperties()
	{
		Hashtable properties = new Hashtable();
		properties["Skin"] = instance.HeroSkin;
		properties["CanBuild"] = false;
		properties["CanDestroy"] = false;
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	public override void OnJoinedRoom()
	{
		if (this == instance)
			SceneManager.LoadScene("game");
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		OnPhotonCreateRoomFailed(codeAndMsg);
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		if (this == instance && message != null)
			message.text = codeAndMsg[1].ToString();
	}
}
