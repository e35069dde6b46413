// Stands in for the Firebase SDK (Firebase.Auth, Firebase.Database): accounts and the database's JSON
// tree are kept in files in Application.persistentDataPath; every Task is complete when returned.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public class FirebaseException : Exception
	{
		public FirebaseException(string message) : base(message) { }
	}

	// Read at each call, so a changed persistentDataPath is followed.
	internal static class LocalStore
	{
		public static JsonObject Read(string file)
		{
			string path = Path.Combine(Application.persistentDataPath, file);
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
		}

		public static void Write(string file, JsonObject root)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(Path.Combine(Application.persistentDataPath, file), root.ToJsonString());
		}
	}
}

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		public string UserId { get; private set; }
		public string DisplayName { get; private set; }

		internal FirebaseUser(JsonNode account)
		{
			UserId = (string)account["uid"];
			DisplayName = (string)account["name"];
		}

		/// <summary>
		/// Gives a new random string on every call and ignores forceRefresh, unlike Firebase, where
		/// this is the user's signed ID token.
		/// </summary>
		public Task<string> TokenAsync(bool forceRefresh)
		{
			return Task.FromResult(Guid.NewGuid().ToString("N"));
		}
	}

	public class Credential
	{
		internal string provider, token;
	}

	public static class PlayGamesAuthProvider
	{
		public static Credential GetCredential(string serverAuthCode) { return new Credential { provider = "playgames.google.com", token = serverAuthCode }; }
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken) { return new Credential { provider = "facebook.com", token = accessToken }; }
	}

	public class FirebaseAuth
	{
		private const string Accounts = "firebase-accounts.json";
		private const string NoUser = "There is no user record corresponding to this identifier. The user may have been deleted.";
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
		{
			JsonObject accounts = LocalStore.Read(Accounts);
			email = email.ToLowerInvariant();
			// Only the email format and duplicates are checked; Firebase also rejects passwords
			// shorter than six characters, which this stub accepts.
			if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
				return Fail("The email address is badly formatted.");
			if (accounts[email] != null)
				return Fail("The email address is already in use by another account.");
			return Add(accounts, email, password, null);
		}

		public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
		{
			JsonNode account = LocalStore.Read(Accounts)[email.ToLowerInvariant()];
			if (account == null)
				return Fail(NoUser);
			if ((string)account["password"] != password)
				return Fail("The password is invalid or the user does not have a password.");
			return Task.FromResult(new FirebaseUser(account));
		}

		public Task SendPasswordResetEmailAsync(string email)
		{
			if (LocalStore.Read(Accounts)[email.ToLowerInvariant()] == null)
				return Fail(NoUser);
			// Only logs, where Firebase sends the reset email.
			Debug.Log("Password reset email sent to " + email);
			return Task.CompletedTask;
		}

		// The sign-in stand-ins' token carries the provider's user id and name.
		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			string[] who;
			try { who = Encoding.UTF8.GetString(Convert.FromBase64String(credential.token ?? "")).Split('\n'); }
			catch (FormatException) { who = new string[0]; }
			if (who.Length != 2)
				return Fail("The supplied auth credential is malformed or has expired.");
			JsonObject accounts = LocalStore.Read(Accounts);
			string key = credential.provider + ":" + who[0];
			JsonNode account = accounts[key];
			return account != null ? Task.FromResult(new FirebaseUser(account)) : Add(accounts, key, null, who[1]);
		}

		private static Task<FirebaseUser> Add(JsonObject accounts, string key, string password, string name)
		{
			JsonObject account = new JsonObject { ["uid"] = Guid.NewGuid().ToString("N"), ["password"] = password, ["name"] = name };
			accounts[key] = account;
			LocalStore.Write(Accounts, accounts);
			return Task.FromResult(new FirebaseUser(account));
		}

		private static Task<FirebaseUser> Fail(string message)
		{
			return Task.FromException<FirebaseUser>(new FirebaseException(message));
		}
	}
}

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
		public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }
	}

	public class DatabaseReference
	{
		private const string Tree = "firebase-database.json";
		private readonly string[] keys;

		internal DatabaseReference(string[] keys) { this.keys = keys; }

		public DatabaseReference Child(string pathString)
		{
			string[] more = pathString.Split('/', StringSplitOptions.RemoveEmptyEntries);
			string[] all = new string[keys.Length + more.Length];
			keys.CopyTo(all, 0);
			more.CopyTo(all, keys.Length);
			return new DatabaseReference(all);
		}

		public Task SetRawJsonValueAsync(string jsonValue) { return Set(JsonNode.Parse(jsonValue)); }

		public Task SetValueAsync(object value) { return Set(JsonSerializer.SerializeToNode(value)); }

		public Task<DataSnapshot> GetValueAsync()
		{
			JsonNode node = LocalStore.Read(Tree);
			foreach (string k in keys)
				node = node is JsonObject o ? o[k] : null;
			return Task.FromResult(new DataSnapshot(node));
		}

		// Null removes the value, as in Firebase; missing parents are made.
		private Task Set(JsonNode value)
		{
			JsonObject root = LocalStore.Read(Tree), parent = root;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				if (!(parent[keys[i]] is JsonObject next))
					parent[keys[i]] = next = new JsonObject();
				parent = next;
			}
			if (value == null)
				parent.Remove(keys[keys.Length - 1]);
			else
				parent[keys[keys.Length - 1]] = value;
			LocalStore.Write(Tree, root);
			return Task.CompletedTask;
		}
	}

	public class DataSnapshot
	{
		private readonly JsonNode node;
		internal DataSnapshot(JsonNode node) { this.node = node; }
		public bool Exists { get { return node != null; } }
		public string GetRawJsonValue() { return node == null ? null : node.ToJsonString(); }
	}
}
