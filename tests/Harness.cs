using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using TouchControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for each test: its own data folder, no objects, no rooms, the "login" scene loaded, as
/// example/ starts the program. Input goes through example/'s commands, as a player types it.
/// </summary>
public abstract class Harness : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "raft-test-" + Guid.NewGuid().ToString("N"));

	protected Harness()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		Restart();
	}

	/// <summary>Ends the program (its objects and the room service) and starts it again on the same data folder.</summary>
	protected void Restart()
	{
		Engine.Reset();
		PhotonNetwork.ResetService();
		FakeStore.Paying = false;
		Application.platform = RuntimePlatform.Android;
		MessageArray.message.Clear();
		SharkController.isAttack = SharkController.isAttackPlayer = SharkController.canAttack = false;
		Float.autoHook = false;
		Float.hookSpeed = 0;
		MobileInput.SetAxis("Joystick", Vector2.zero);
		MobileInput.SetAxis("Touchpad", Vector2.zero);
		Commands.Quitting = false;
		UnityEngine.Random.InitState(14);
		Scenes.Register();
		AsSaved(PlayerPrefab.Properties);
		Catalog.Items.ForEach(AsSaved);
		SceneManager.LoadScene("login");
		Engine.Frame();
	}

	static readonly Dictionary<object, object[]> saved = new Dictionary<object, object[]>();

	/// <summary>Puts an asset back as it was built: the program's next start loads it anew.</summary>
	static void AsSaved(object asset)
	{
		FieldInfo[] fields = asset.GetType().GetFields();
		if (!saved.TryGetValue(asset, out object[] values))
			saved[asset] = fields.Select(f => f.GetValue(asset)).ToArray();
		else
			for (int i = 0; i < fields.Length; i++)
				fields[i].SetValue(asset, values[i]);
	}

	/// <summary>What the program prints while the action runs.</summary>
	protected static string Printed(Action action)
	{
		TextWriter was = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(was); }
		return output.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	/// <summary>Runs each command as a typed line and returns the last answer.</summary>
	protected static string Run(params string[] lines)
	{
		string answer = "";
		foreach (string line in lines)
		{
			answer = Commands.Run(line);
			Assert.DoesNotContain("error:", answer);
		}
		return answer;
	}

	protected static GameObject Find(string path) => Commands.Find(path);

	protected static T Get<T>(string path) => Find(path).GetComponent<T>();

	protected static void Register(string nick = "Sailor", string email = "sailor@example.com", string password = "secret1")
	{
		Run("click Register", "click Apply", "type Nickname " + nick, "type Email " + email, "type Password " + password, "click Register");
	}

	protected static string LogIn(string email = "sailor@example.com", string password = "secret1")
	{
		return Run("type Email " + email, "type Password " + password, "click Login");
	}

	/// <summary>Registers, logs in and creates a room: the game scene with the local player.</summary>
	protected static void StartGame(string room = "MyRaft")
	{
		Register();
		LogIn();
		Run("type RoomName " + room, "click Create");
		Assert.Equal("game", Scenes.Current);
	}

	protected static Inventory Bag => Get<Inventory>("PlayerCanvas");
	protected static PlayerStats Stats => Get<PlayerStats>("Player");
}
