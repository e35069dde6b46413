/*
 * Checks the login scene. Registration checks nickname, email and password as they are typed and
 * stores the account, and login reaches the lobby with the nickname as player name. Remember
 * refills the form after a restart, password reset works only for known addresses and provider
 * buttons log in. The flag cycles the interface language and keeps the choice, and the community
 * buttons open their pages.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : Harness
{
	static string Text(string path) => Get<Text>(path).text;
	static string Field(string path) => Get<InputField>(path).text;

	[Fact]
	public void RegisterStoresTheAccountAndReturnsToTheLoginForm()
	{
		Register();
		// A hidden Nickname field shows the form went back to login after registering.
		Assert.False(Find("Nickname").activeSelf);
		Assert.Equal("Log in", Text("ViewPanel/Label"));
		Restart();
		Assert.Contains("scene lobby", LogIn());
		Assert.Equal("Sailor", PhotonNetwork.playerName);
		Restart();
		Register("Skipper", "skipper@example.info");
		Assert.Equal("", Text("Informer"));
		Assert.Contains("scene lobby", LogIn("skipper@example.info"));
	}

	[Fact]
	public void SignInErrorsShowInTheInformerAndStoreNothing()
	{
		// The Informer shows the error for the field just typed, even while an earlier field is
		// still invalid.
		Run("click Register", "click Apply", "type Nickname abc");
		Assert.Equal("NICKNAME MUST HAVE 4 OR MORE CHARS!", Text("Informer"));
		Run("type Email sailor@example");
		Assert.Equal("PLEASE ENTER YOUR EMAIL!", Text("Informer"));
		Run("type Password 12345");
		Assert.Equal("PASSWORD MUST HAVE 6 OR MORE CHARS!", Text("Informer"));
		Run("type Nickname Sailor", "type Password secret1", "click Register");
		// This email passes the form's own check but is refused on Register.
		Assert.Equal("The email address is badly formatted.", Text("Informer"));
		Restart();
		Register("abc");
		Assert.True(Find("Nickname").activeSelf);
		Restart();
		LogIn();
		Assert.Equal("There is no user record corresponding to this identifier. The user may have been deleted.", Text("Informer"));
		Restart();
		Register();
		// Registering again with the same email fails; changing only the email then lets
		// registration through.
		Register("Sailor2");
		Assert.Equal("The email address is already in use by another account.", Text("Informer"));
		Run("type Email sailor2@example.com", "click Register");
		Assert.False(Find("Nickname").activeSelf);
		// A wrong password keeps the login scene and form open, and the right password then logs
		// in.
		LogIn("sailor@example.com", "wrong12");
		Assert.Equal("The password is invalid or the user does not have a password.", Text("Informer"));
		Assert.True(Find("ViewPanel").activeSelf);
		Assert.Equal("login", Scenes.Current);
		Assert.Contains("scene lobby", LogIn());
		Assert.Equal("Sailor", PhotonNetwork.playerName);
	}

	[Fact]
	public void RememberMeFillsTheFormAfterARestart()
	{
		Register();
		// With Remember on, the email, password and toggle are filled in again after a restart;
		// turning it off clears them for the next start.
		Run("toggle Remember on");
		Assert.Contains("scene lobby", LogIn());
		Restart();
		Assert.True(Get<Toggle>("Remember").isOn);
		Assert.Equal("sailor@example.com", Field("Email"));
		Assert.Equal("secret1", Field("Password"));
		Assert.Contains("scene lobby", Run("toggle Remember off", "click Login"));
		Restart();
		Assert.False(Get<Toggle>("Remember").isOn);
		Assert.Equal("", Field("Email") + Field("Password"));
	}

	[Fact]
	public void PasswordResetSendsTheMailToKnownAddressesOnly()
	{
		Register();
		Run("click Reset", "type ResetEmail nobody@example.com", "click Send");
		Assert.Equal("There is no user record corresponding to this identifier. The user may have been deleted.", Text("Informer"));
		Run("type ResetEmail sailor@example.com", "click Send");
		Assert.Equal("Password reset email sent successfully.", Text("Informer"));
	}

	[Theory]
	[InlineData("GooglePlay")]
	[InlineData("Facebook")]
	public void ProviderSignInOpensTheLobby(string button)
	{
		Assert.Contains("scene lobby", Run("click " + button));
		// Provider sign-in names the player after the operating system's user name.
		Assert.Equal(Environment.UserName, PhotonNetwork.playerName);
	}

	[Fact]
	public void FlagCyclesTheLanguagesAndTheChoiceIsKept()
	{
		string[] login = new string[6];
		for (int i = 0; i < 6; i++)
		{
			// Joins four labels into one string that identifies the language in use.
			login[i] = Text("Login/Text") + Text("GooglePlay/Text") + Text("ViewPanel/Label") + Text("Send/Text");
			Assert.Equal(new[] { "EN", "DE", "FR", "PT", "RU", "EN" }[i], Get<Image>("Flag").sprite.name);
			Run("click Flag");
		}
		// Six readings over five languages give five distinct strings, the sixth equal to the
		// first, so the cycle wraps back to EN.
		Assert.Equal(5, new System.Collections.Generic.HashSet<string>(login).Count);
		Assert.Equal(login[0], login[5]);
		// The flag was clicked six times, ending on DE, so the restart must load DE.
		Restart();
		Assert.Equal("DE", Get<Image>("Flag").sprite.name);
		Assert.Equal(login[1], Text("Login/Text") + Text("GooglePlay/Text") + Text("ViewPanel/Label") + Text("Send/Text"));
	}

	[Fact]
	public void CommunityAndInstagramOpenTheirAddresses()
	{
		Assert.Contains("OpenURL: https://www.facebook.com/groups/example-community/", Printed(() => Run("click Community")));
		Assert.Contains("OpenURL: instagram://user?username=example_gamestudio", Printed(() => Run("click Instagram")));
	}
}
