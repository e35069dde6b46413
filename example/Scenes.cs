/*
 * Builds the login, lobby and game scenes in code and registers them with SceneManager. Register
 * first loads the catalog, the world prefabs and the player prefab into Resources, then hands over
 * the three builder methods. Each builder records its name in Current, creates the manager objects
 * at the root, and builds a canvas out of Panel, Btn and Field. Set then gives the created objects
 * to components, named field by field. Btn and Field return the caption or placeholder Text, and
 * Owner climbs back to the control's GameObject, so one call gives both the Text wired to
 * LangSwitch and the object wired to FirebaseAuthorization.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scenes "login", "lobby" and "game" as the editor would save them: objects, components, their
/// serialized fields and the buttons' persistent listeners.
/// </summary>
public static class Scenes
{
	/// <summary>The scene loaded last.</summary>
	public static string Current;
	/// <summary>
	/// Guards Register so a second call returns at once and nothing is loaded or registered twice.
	/// </summary>
	static bool registered;

	/// <summary>Registers the prefabs and materials with Resources and the scenes with SceneManager (once).</summary>
	public static void Register()
	{
		if (registered)
			return;
		registered = true;
		// WorldPrefabs.Register walks Catalog.Buildables, so the catalog is loaded before it.
		Catalog.Load();
		WorldPrefabs.Register();
		Resources.Register("Player", PlayerPrefab.Create());
		// The builders are passed as delegates and are not run here.
		SceneManager.AddScene("login", Login);
		SceneManager.AddScene("lobby", Lobby);
		SceneManager.AddScene("game", Game);
	}

	/// <summary>
	/// A node with an Image; passing on as false leaves it inactive, as done for the Gdpr and
	/// Loading panels.
	/// </summary>
	static GameObject Panel(string name, Transform parent, bool on = true)
	{
		GameObject go = Build.Node(name, parent, typeof(Image));
		go.SetActive(on);
		return go;
	}

	/// <summary>A button whose onClick calls target.method (with a constant argument if given); its caption is child 0.</summary>
	static Text Btn(string name, Transform parent, Object target, string method, object arg = null, string caption = "")
	{
		// A null arg selects the overload without an argument, so null itself can never be bound
		// as a constant; the callers pass bools (true/false to ResetButtonPressed) and ints (1/0
		// to SetSkin).
		Button b = arg == null ? Build.Btn(name, parent, target, method) : Build.Btn(name, parent, target, method, arg);
		// The caption becomes the button's child named Text, with an empty string when no caption
		// is given.
		return Txt("Text", b.transform, caption);
	}

	/// <summary>An input field whose onEndEdit passes the text to target.method; returns its placeholder.</summary>
	static Text Field(string name, Transform parent, Object target, string method)
	{
		InputField f = Build.Node(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
		// onEndEdit hands the entered string to target.method, so the methods named in the callers
		// take the field's text.
		f.onEndEdit.AddPersistentListener(target, method);
		return Txt("Placeholder", f.transform);
	}

	/// <summary>
	/// Only valid for a Text made by Btn or Field, whose parent is the control itself.
	/// </summary>
	static GameObject Owner(Text t)
	{
		return t.transform.parent.gameObject;
	}

	/// <summary>The persistent managers; each scene that needs them holds them and their Awake decides who stays.</summary>
	static IAPManager Store()
	{
		// Sets two product-id lists on the component, three ids in C_PRODUCTS and one in
		// NC_PRODUCTS.
		IAPManager iap = Build.Node("IAPManager", null, typeof(IAPManager)).GetComponent<IAPManager>();
		Set(iap, "C_PRODUCTS", new[] { "paid_craft", "resource_pack", "paid_resurrection" }, "NC_PRODUCTS", new[] { "full_version" });
		return iap;
	}

	static void Login()
	{
		Current = "login";
		// Both managers are created at the root with no fields set here.
		Build.Node("FirebaseManager", null, typeof(FirebaseManager));
		Build.Node("PhotonManager", null, typeof(PhotonManager));
		Store();
		// FirebaseAuthorization and LangSwitch share the canvas object; every button and field
		// below targets one of them.
		Transform c = Build.Node("Canvas", null, typeof(Canvas), typeof(FirebaseAuthorization), typeof(LangSwitch)).transform;
		FirebaseAuthorization fa = c.GetComponent<FirebaseAuthorization>();
		LangSwitch lang = c.GetComponent<LangSwitch>();

		// The Flag button's own Image, reached through Owner, becomes LangSwitch's langImage.
		Image flag = Owner(Btn("Flag", c, lang, "ChangeLanguage")).GetComponent<Image>();
		Transform view = Panel("ViewPanel", c).transform;
		Animator viewAnimator = view.gameObject.AddComponent<Animator>();
		Text label = Txt("Label", view);
		Text mailLabel = Txt("MailLabel", view);
		Text email = Field("Email", view, fa, "Email"), password = Field("Password", view, fa, "Password"), nick = Field("Nickname", view, fa, "NickName");
		GameObject remember = Build.Node("Remember", view, typeof(Image), typeof(Toggle));
		Text rememberText = Txt("Label", remember.transform);
		// Reset passes true and the reset panel's Back passes false to the same
		// ResetButtonPressed.
		GameObject reset = Owner(Btn("Reset", view, fa, "ResetButtonPressed", true, "?"));
		Transform over = Panel("OverPanels", c).transform;
		Text login = Btn("Login", over, fa, "LoginButtonPressed"), register = Btn("Register", over, fa, "RegisterButtonPressed");
		Transform buttons = Panel("Buttons", c).transform;
		Text gps = Btn("GooglePlay", buttons, fa, "LoginGPS"), fb = Btn("Facebook", buttons, fa, "FBLogin");
		Btn("Community", buttons, fa, "GoCommunity", null, "COMMUNITY");
		Btn("Instagram", buttons, fa, "GoInstagramm", null, "INSTAGRAM");
		Text informer = Txt("Informer", c);
		// Starts inactive; its Apply button calls RegisterButtonPressed, the same method as
		// Register.
		Transform gdpr = Panel("Gdpr", c, false).transform;
		Text license = Txt("License", gdpr), apply = Btn("Apply", gdpr, fa, "RegisterButtonPressed");
		Transform resetPanel = Panel("ResetPanel", c).transform;
		Animator resetAnimator = resetPanel.gameObject.AddComponent<Animator>();
		Text resetMail = Field("ResetEmail", resetPanel, fa, "Email");
		Text send = Btn("Send", resetPanel, fa, "SentButtonPressed"), back = Btn("Back", resetPanel, fa, "ResetButtonPressed", false);
		GameObject loading = Panel("Loading", c, false);
		Txt("Text", loading.transform, "LOADING...");

		// FirebaseAuthorization receives the controls as GameObjects through Owner, except the
		// reset field, which is passed as its InputField component.
		Set(fa, "animatorView", viewAnimator, "animatorReset", resetAnimator, "informer", informer, "panelLabel", label,
			"resetEmailField", Owner(resetMail).GetComponent<InputField>(), "emailObject", Owner(email),
			"passwordObject", Owner(password), "nicknameObject", Owner(nick), "rememberObject", remember,
			"viewPanelObject", view.gameObject, "overPanels", over.gameObject, "gdprPanel", gdpr.gameObject, "resetBtn", reset,
			"buttonsCnt", buttons.gameObject, "gpsObject", Owner(gps), "loadingPanel", loading);
		// Index i of flags matches codes[i], so the order EN, DE, FR, PT, RU fixes which sprite
		// each index shows.
		Sprite[] flags = new Sprite[5];
		string[] codes = { "EN", "DE", "FR", "PT", "RU" };
		for (int i = 0; i < 5; i++)
			flags[i] = Build.Sprite(codes[i]);
		// LangSwitch receives the Text objects (captions and placeholders) rather than the
		// controls.
		Set(lang, "langImage", flag, "flags", flags, "licenseForm", license, "applyBtnText", apply,
			"mailPlaceForm", email, "passwordPlaceForm", password, "nicknamePlaceForm", nick, "rememberTextForm", rememberText,
			"loginBtnText", login, "registerBtnText", register, "gpsBtnText", gps, "mailResetForm", resetMail, "backBtnText", back,
			"labelText", label, "emailBtnText", mailLabel, "fblogin", fb, "sendBtnText", send);
	}

	static void Lobby()
	{
		Current = "lobby";
		PhotonManager pm = Build.Node("PhotonManager", null, typeof(PhotonManager)).GetComponent<PhotonManager>();
		IAPManager iap = Store();
		Transform c = Build.Node("Canvas", null, typeof(Canvas)).transform;
		// Man passes 1 and Woman passes 0 to SetSkin.
		Btn("Man", c, pm, "SetSkin", 1, "MAN");
		Btn("Woman", c, pm, "SetSkin", 0, "WOMAN");
		// Field returns the placeholder, so "ROOM NAME" is placeholder text, not the field's
		// value.
		Field("RoomName", c, pm, "SetRoomName").text = "ROOM NAME";
		Btn("Create", c, pm, "CreateRoom", null, "CREATE");
		Btn("Join", c, pm, "JoinRoom", null, "JOIN");
		Set(pm, "message", Txt("Message", c));
		// Targets the IAPManager made by Store() in this scene.
		Btn("Restore", c, iap, "RestorePurchases", null, "RESTORE PURCHASES");
	}

	static void Game()
	{
		Current = "game";
		GameObject gc = Build.Node("GameController", null, typeof(PhotonView), typeof(GameManager), typeof(ChatManager));
		// Tagged "GameController".
		gc.tag = "GameController";
		// items has the same length and order as WorldPrefabs.Drifting and loads each from the
		// "Prefabs/Items/" path WorldPrefabs.Register used; a load that is not a GameObject leaves
		// null through the as cast.
		GameObject[] items = new GameObject[WorldPrefabs.Drifting.Length];
		for (int i = 0; i < items.Length; i++)
			items[i] = Resources.Load("Prefabs/Items/" + WorldPrefabs.Drifting[i]) as GameObject;
		Set(gc.GetComponent<GameManager>(), "playerPrefab", Resources.Load("Player") as GameObject, "items", items,
			"spawnTimer", 25f, "characterProperties", PlayerPrefab.Properties);

		// MeshCombine gets the child "Parts" as sourceGO and the child "Combined" as resultGO,
		// both under the raft.
		GameObject raft = Build.Node("Raft", null, typeof(MeshCombine));
		raft.tag = "Raft";
		Set(raft.GetComponent<MeshCombine>(), "sourceGO", Build.Node("Parts", raft.transform), "resultGO", Build.Node("Combined", raft.transform));

		GameObject sea = Build.Node("Sea", null, typeof(BoxCollider));
		sea.tag = "Water";
		// Layer 4 is Unity's built-in Water layer.
		sea.layer = 4;
		// 1000 by 1 by 1000 centred at y -0.5, so the top face lies at y 0 (-0.5 + 0.5).
		sea.GetComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
		sea.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);

		// Tagged "ControllerView"; the Joystick, Touchpad and Jump panels are its active children.
		GameObject controls = Build.Node("ControllerView", null);
		controls.tag = "ControllerView";
		foreach (string n in new[] { "Joystick", "Touchpad", "Jump" })
			Panel(n, controls.transform);
	}
}
