using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Database;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton for sign-in and saves. Each user's records live under users/{userId}:
/// player (nickname, token), inventory, map (the raft of the rooms that user holds) and check.
/// </summary>
public class FirebaseManager : MonoBehaviour
{
	public static FirebaseManager instance;

	public string AuthId { get; private set; }

	private FirebaseAuth auth;
	private DatabaseReference users;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			auth = FirebaseAuth.DefaultInstance;
			users = FirebaseDatabase.DefaultInstance.RootReference.Child("users");
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

	public async Task RegistrationFirebase(string email, string password, string nickname)
	{
		SavePlayer(await auth.CreateUserWithEmailAndPasswordAsync(email, password), nickname);
	}

	public async Task LoginFirebase(string email, string password)
	{
		SignedIn(await auth.SignInWithEmailAndPasswordAsync(email, password));
	}

	public Task PasswordRequest(string email)
	{
		return auth.SendPasswordResetEmailAsync(email);
	}

	public void GPS_SignIn()
	{
		Social.localUser.Authenticate((success) =>
		{
			if (success)
				SignIn(PlayGamesAuthProvider.GetCredential(PlayGamesPlatform.Instance.GetServerAuthCode()));
		});
	}

	public void LoginFacebook()
	{
		if (!FB.IsInitialized)
			FB.Init(LoginFacebook);
		else
			FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, (result) =>
			{
				if (FB.IsLoggedIn)
					SignIn(FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString));
			});
	}

	private async void SignIn(Credential credential)
	{
		Task<FirebaseUser> task = auth.SignInWithCredentialAsync(credential);
		await Task.WhenAny(task);
		if (task.IsFaulted)
			Debug.LogError(task.Exception.InnerExceptions[0].Message);
		else
			SignedIn(task.Result);
	}

	/// <summary>A user signed in through a provider for the first time gets the provider's name.</summary>
	private void SignedIn(FirebaseUser user)
	{
		AuthId = user.UserId;
		DataSnapshot record = users.Child(AuthId).Child("player").GetValueAsync().Result;
		Player player = record.Exists ? JsonUtility.FromJson<Player>(record.GetRawJsonValue()) : SavePlayer(user, user.DisplayName);
		PhotonNetwork.playerName = player.nickname;
		SceneManager.LoadScene("lobby");
	}

	private Player SavePlayer(FirebaseUser user, string nickname)
	{
		Player player = new Player(nickname);
		player.token = user.TokenAsync(false).Result;
		users.Child(user.UserId).Child("player").SetRawJsonValueAsync(JsonUtility.ToJson(player));
		return player;
	}

	/// <summary>Throws when nothing was saved under that key.</summary>
	private string Load(string userId, string key)
	{
		DataSnapshot snapshot = users.Child(userId).Child(key).GetValueAsync().Result;
		if (!snapshot.Exists)
			throw new KeyNotFoundException("No " + key + " saved for " + userId);
		return snapshot.GetRawJsonValue();
	}

	public InventoryData LoadInventory(string userId)
	{
		return JsonUtility.FromJson<InventoryData>(Load(userId, "inventory"));
	}

	public void SaveInventory(string userId, InventoryData data)
	{
		users.Child(userId).Child("inventory").SetRawJsonValueAsync(JsonUtility.ToJson(data));
	}

	public Data LoadMap(string masterId)
	{
		return JsonUtility.FromJson<Data>(Load(masterId, "map"));
	}

	public void SaveMap(string masterId, Data data)
	{
		users.Child(masterId).Child("map").SetRawJsonValueAsync(JsonUtility.ToJson(data));
	}

	public void SaveRoomName(string masterId, string roomName)
	{
		users.Child(masterId).Child("map").Child("name").SetValueAsync(roomName);
	}

	/// <summary>
	/// Copies each live crafted item's values into its entry of map.builds, found as
	/// GameManager.RpcRemoveBlock finds it (name before "(Clone)" and local position), then saves.
	/// </summary>
	public void SaveProperties(string masterId, List<CraftedItem> craftedItems, Data map)
	{
		foreach (CraftedItem item in craftedItems)
		{
			if (item == null)
				continue;
			string name = item.name.Split(new char[] { '(' })[0];
			foreach (Info i in map.builds)
			{
				if (i.name.Equals(name) && new Vector3(i.position[0], i.position[1], i.position[2]) == item.transform.localPosition)
				{
					i.someFloat = item.SomeFloatValue;
					i.someBool = item.SomeBoolValue;
					i.someInt = item.SomeIntValue;
					i.someStr = item.SomeStringValue;
				}
			}
		}
		SaveMap(masterId, map);
	}

	/// <summary>Records the suspicious scrap count for a check of the account.</summary>
	public void CheckList(int value)
	{
		users.Child(AuthId).Child("check").SetValueAsync(value);
	}
}
