// Stands in for the Facebook SDK (Facebook.Unity), Google Play Games (GooglePlayGames) and Unity's
// Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the device's one local user signs in
// and is handed a token that carries its provider id and name (Firebase's stand-in reads it).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	internal class LocalUser : ILocalUser
	{
		public static bool authenticated;
		/// <summary>
		/// Always succeeds and calls back before returning, whereas the real platform can report a
		/// failed sign-in.
		/// </summary>
		public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }

		public static string Token(string provider)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(provider + "-" + Environment.UserName + "\n" + Environment.UserName));
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser { get; } = new SocialPlatforms.LocalUser();
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public string GetServerAuthCode() { return UnityEngine.SocialPlatforms.LocalUser.authenticated ? UnityEngine.SocialPlatforms.LocalUser.Token("gp") : null; }
	}
}

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result);

	public interface ILoginResult { }

	internal class LoginResult : ILoginResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
		public string TokenString { get; private set; }

		internal static void LogIn() { CurrentAccessToken = new AccessToken { TokenString = UnityEngine.SocialPlatforms.LocalUser.Token("fb") }; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		/// <summary>
		/// Permissions are ignored and login always succeeds at once; with the real SDK the user
		/// may cancel or the login may fail.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.LogIn();
			callback(new LoginResult());
		}
	}
}
