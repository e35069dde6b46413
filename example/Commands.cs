/*
 * Turns one typed line into one simulated player action and answers with a short text. Run splits
 * the line into a command, a path and the rest, and dispatches through Do. It turns any exception
 * into an "error:" answer, steps one frame unless the command was quit, show or wait, and notes a
 * scene change. Find resolves names and paths against every loaded root, and the pointer commands
 * climb to the nearest ancestor that handles the event before calling every matching handler on
 * it. Show prints a hierarchy with the state of common UI, camera and rendering components.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A player's input as typed commands: each line is one tap, drag, stick push or wait, answered with
/// what it did; one frame runs after each.
/// </summary>
public static class Commands
{
	public const string Help = "click PATH [COUNT] | type PATH TEXT | toggle PATH on|off | down PATH | up PATH | drag PATH TARGET | stick X Y | pad X [Y] | action NAME | trigger PATH OTHER | untrigger PATH OTHER | collide PATH OTHER | uncollide PATH OTHER | event PATH NAME | room+ NAME | player+ NAME | player- NAME | sync PATH | wait SECONDS | show [PATH] | quit";

	public static bool Quitting;

	public static string Run(string line)
	{
		// Splits into at most three words, so the last keeps its spaces: "type ChatInput hello
		// there" gives type, ChatInput and "hello there". A blank or null line answers empty text
		// and steps no frame.
		string[] w = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return "";
		string scene = Scenes.Current, answer;
		try
		{
			answer = Do(w[0], w.Length > 1 ? w[1] : null, w.Length > 2 ? w[2] : null);
		}
		catch (Exception e)
		{
			// The inner exception's message is preferred, so an error raised inside an invoked
			// handler reports its own cause.
			answer = "error: " + (e.InnerException ?? e).Message;
		}
		if (w[0] != "quit" && w[0] != "show" && w[0] != "wait")
			Engine.Frame();
		// Comparing the scene name before and after reports a load caused by the command or its
		// frame, e.g. "clicked Play; scene Game".
		if (scene != Scenes.Current)
			answer += "; scene " + Scenes.Current;
		return answer;
	}

	static string Do(string cmd, string a, string b)
	{
		switch (cmd)
		{
			case "click":
				// COUNT defaults to 1; a non-number throws and comes back as an error answer.
				return Click(Find(a), b == null ? 1 : int.Parse(b));
			case "type":
				InputField field = Shown(Find(a)).GetComponent<InputField>();
				field.text = b ?? "";
				// Setting text alone does not raise onEndEdit, so it is invoked with the new text,
				// as when the player leaves the field.
				field.onEndEdit.Invoke(field.text);
				return a + " = \"" + field.text + "\"";
			case "toggle":
				Toggle toggle = Shown(Find(a)).GetComponent<Toggle>();
				// Any word but "on" switches it off; the setter raises onValueChanged only when
				// the state changes.
				toggle.isOn = b == "on";
				return a + " " + (toggle.isOn ? "on" : "off");
			case "down":
				return Pointer<IPointerDownHandler>(Find(a), (h, d) => h.OnPointerDown(d));
			case "up":
				return Pointer<IPointerUpHandler>(Find(a), (h, d) => h.OnPointerUp(d));
			case "drag":
				return Drag(Find(a), Find(b));
			case "stick":
				TouchControls.MobileInput.SetAxis("Joystick", new Vector2(Num(a), Num(b)));
				return "joystick " + a + " " + b;
			case "pad":
				TouchControls.MobileInput.SetAxis("Touchpad", new Vector2(Num(a), b == null ? 0 : Num(b)));
				return "touchpad " + a + " " + (b ?? "0");
			case "action":
				TouchControls.MobileInput.Press(a);
				return "action " + a;
			case "trigger":
			case "untrigger":
				Find(a).SendMessage(cmd == "trigger" ? "OnTriggerEnter" : "OnTriggerExit", Find(b).GetComponent<Collider>());
				return cmd + " " + a + " by " + b;
			case "collide":
			case "uncollide":
				Find(a).SendMessage(cmd == "collide" ? "OnCollisionEnter" : "OnCollisionExit", new Collision(Find(b).GetComponent<Collider>()));
				return cmd + " " + a + " with " + b;
			case "event":
				// Unity sends an animation event only to the object that plays the animation.
				if (Find(a).GetComponent<Animator>() == null)
					throw new InvalidOperationException(a + " plays no animation");
				Find(a).SendMessage(b);
				return "event " + b + " on " + a;
			case "room+":
				PhotonNetwork.AddRemoteRoom(a, new ExitGames.Client.Photon.Hashtable { { "name", a }, { "map", "remote-" + a } });
				return "room " + a + " is open";
			case "player+":
				// Set as that client's PhotonManager would before joining; then its GameManager.SpawnPlayer instantiates the player prefab.
				PhotonPlayer player = PhotonNetwork.RemotePlayerJoins(a);
				player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Skin", 1 }, { "CanBuild", false }, { "CanDestroy", false } });
				PhotonNetwork.RemoteInstantiate(player, "Player", Vector3.zero, Quaternion.identity);
				return a + " joined";
			case "player-":
				PhotonNetwork.RemotePlayerLeaves(a);
				return a + " left";
			case "sync":
				object[][] written = PhotonNetwork.Sync(Find(a).GetComponent<PhotonView>());
				// Index 0 holds the values the view wrote and index 1 those its copy wrote, each
				// printed as [a, b] in the invariant culture.
				return "synced " + a + ": wrote " + Values(written[0]) + "; copy wrote " + Values(written[1]);
			case "wait":
				Engine.Advance(Num(a));
				return "waited " + a + " s";
			case "show":
				if (a == null)
					return string.Join("\n", Roots().Select(r => r.name));
				StringBuilder sb = new StringBuilder();
				Show(Find(a).transform, 0, sb);
				return sb.ToString().TrimEnd();
			case "quit":
				Quitting = true;
				Engine.Quit();
				return "bye";
		}
		return "unknown command; " + Help;
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>A value as the invariant culture writes it.</summary>
	static string Str(object value)
	{
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	static string Values(object[] values)
	{
		return "[" + string.Join(", ", values.Select(Str)) + "]";
	}

	/// <summary>
	/// An object by name anywhere in the loaded scenes (active ones first), or a path a/b/c (c a child of b, a child of a); NAME#N
	/// is the Nth of that name in the order show lists them.
	/// </summary>
	public static GameObject Find(string path)
	{
		if (string.IsNullOrEmpty(path))
			throw new ArgumentException("PATH missing");
		// The part after the last # counts as N only when # is not the first character and the
		// rest parses as an integer. Slot#3 finds the third Slot, while Room#A keeps the whole
		// text as a name with N 1 and hash -1, so like a plain name it is ordered active first.
		int n = 1, hash = path.LastIndexOf('#');
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n))
			path = path.Substring(0, hash);
		else
		{
			n = 1;
			hash = -1;
		}
		string[] parts = path.Split('/');
		List<Transform> found = new List<Transform>();
		foreach (Transform r in Roots())
			Collect(r, found);
		// The last part must name the object itself, a (Clone) suffix allowed, and the earlier
		// parts its nearest ancestors; the path need not start at a root.
		found = found.Where(t => Named(t, parts[parts.Length - 1]) && Under(t, parts, parts.Length - 1)).ToList();
		// OrderBy is stable, so a plain name picks the first active match in walk order, while #N
		// counts in plain depth-first order, active or not.
		if (hash < 0)
			found = found.OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).ToList();
		if (found.Count < n)
			throw new ArgumentException("no object " + path + (hash > 0 ? "#" + n : ""));
		return found[n - 1].gameObject;
	}

	/// <summary>Whether t's nearest ancestors are named parts[0..i).</summary>
	static bool Under(Transform t, string[] parts, int i)
	{
		// Walks one parent per remaining part, checking parts[i-1] down to parts[0]. For a/b/c the
		// object's parent must be b and its grandparent a, and a bare name (i 0) always passes.
		for (t = t.parent; i > 0; t = t.parent)
			if (t == null || !Named(t, parts[--i]))
				return false;
		return true;
	}

	static List<Transform> Roots()
	{
		// FindObjectsOfType returns only active objects, so only active roots are found; their
		// inactive descendants are still reached by Collect.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(Root).Distinct().ToList();
	}

	static Transform Root(Transform t)
	{
		while (t.parent != null)
			t = t.parent;
		return t;
	}

	static bool Named(Transform t, string name)
	{
		return t.name == name || t.name == name + "(Clone)";
	}

	static IEnumerable<Transform> Children(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
			yield return t.GetChild(i);
	}

	static void Collect(Transform t, List<Transform> all)
	{
		all.Add(t);
		foreach (Transform c in Children(t))
			Collect(c, all);
	}

	static GameObject Shown(GameObject go)
	{
		if (!go.activeInHierarchy)
			throw new InvalidOperationException(go.name + " is not shown");
		return go;
	}

	static PointerEventData Data(GameObject go, int clicks)
	{
		// The event's position is the object's transform position, and clickCount carries the
		// number of the click in a run.
		return new PointerEventData(EventSystem.current) { pointerPress = go, clickCount = clicks, position = go.transform.position };
	}

	/// <summary>
	/// The object itself or its nearest parent with a handler, as the event system passes events up; if none
	/// and not required, the object (a drag let go over the world).
	/// </summary>
	static GameObject Receiver<T>(GameObject go, bool required = true)
	{
		// A MonoBehaviour implementing T, or a Button when T is the click handler, marks the
		// receiver; the walk starts only if the object is shown.
		for (Transform t = Shown(go).transform; t != null; t = t.parent)
			if (t.GetComponents<MonoBehaviour>().Any(m => m is T || typeof(T) == typeof(IPointerClickHandler) && m is Button))
				return t.gameObject;
		if (!required)
			return go;
		throw new InvalidOperationException(go.name + " takes no " + typeof(T).Name.Substring(1).Replace("Handler", ""));
	}

	static void Call<T>(GameObject go, Action<T> call)
	{
		foreach (T h in go.GetComponents<MonoBehaviour>().OfType<T>())
			call(h);
	}

	static string Click(GameObject go, int count)
	{
		go = Receiver<IPointerClickHandler>(go);
		Button button = go.GetComponent<Button>();
		// A disabled button stops the click before any listener or handler runs.
		if (button != null && !button.interactable)
			return go.name + " is not interactable";
		for (int i = 1; i <= count; i++)
		{
			// Clicks after the first step a frame before they are sent, so COUNT 2 spans a frame
			// and Run adds the last one.
			if (i > 1)
				Engine.Frame();
			if (button != null)
				button.onClick.Invoke();
			PointerEventData data = Data(go, i);
			Call<IPointerClickHandler>(go, h => h.OnPointerClick(data));
		}
		return "clicked " + go.name + (count > 1 ? " x" + count : "");
	}

	/// <summary>Sends a pointer down or up to the object's handlers.</summary>
	static string Pointer<T>(GameObject go, Action<T, PointerEventData> call)
	{
		go = Receiver<T>(go);
		PointerEventData data = Data(go, 1);
		Call<T>(go, h => call(h, data));
		// "IPointer" is eight characters, so IPointerDownHandler becomes "down on" followed by the
		// object's name.
		return typeof(T).Name.Substring(8).Replace("Handler", "").ToLower() + " on " + go.name;
	}

	static string Drag(GameObject go, GameObject target)
	{
		go = Receiver<IBeginDragHandler>(go);
		// Any object may be a drop target: when nothing from it upward handles drops, it still
		// gets the OnDrop call, which no handler takes.
		target = Receiver<IDropHandler>(target, false);
		PointerEventData data = Data(go, 0);
		data.pointerDrag = go;
		Call<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
		// The position jumps from the source to the target between begin and drag, and the calls
		// keep the event system's begin, drag, drop, end order.
		data.position = target.transform.position;
		Call<IDragHandler>(go, h => h.OnDrag(data));
		Call<IDropHandler>(target, h => h.OnDrop(data));
		Call<IEndDragHandler>(go, h => h.OnEndDrag(data));
		return "dragged " + go.name + " to " + target.name;
	}

	static void Show(Transform t, int depth, StringBuilder sb)
	{
		GameObject go = t.gameObject;
		sb.Append(' ', depth * 2).Append(go.name);
		if (t.parent == null && go.GetComponent<Canvas>() == null)
			sb.Append(" at ").Append(t.position);
		// An object switched off itself prints (off) and none of its children; one hidden only by
		// a parent prints in full.
		if (!go.activeSelf)
		{
			sb.AppendLine(" (off)");
			return;
		}
		Text text = go.GetComponent<Text>();
		if (text != null)
			sb.Append(" \"").Append(text.text).Append('"');
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null)
			sb.Append(" \"").Append(mesh.text).Append("\" facing ").Append(t.rotation.eulerAngles);
		Camera camera = go.GetComponent<Camera>();
		if (camera != null)
			sb.Append(" camera ").Append(camera.clearFlags).Append(" mask ").Append(camera.cullingMask).Append(" fog ")
				.Append(Str(RenderSettings.fogStartDistance)).Append('-').Append(Str(RenderSettings.fogEndDistance));
		Animator animator = go.GetComponent<Animator>();
		if (animator != null)
		{
			sb.Append(" animator");
			foreach (AnimatorControllerParameter p in animator.parameters)
				sb.Append(' ').Append(p.name).Append('=').Append(p.type == AnimatorControllerParameterType.Bool ? Str(animator.GetBool(p.name)) : Str(animator.GetFloat(p.name)));
		}
		Image image = go.GetComponent<Image>();
		if (image != null)
		{
			if (image.sprite != null)
				sb.Append(" sprite ").Append(image.sprite.name);
			// Fill shows only below 1, to two decimals: 0.333 prints 0.33.
			if (image.fillAmount < 1)
				sb.Append(" fill ").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
			if (image.color != Color.white)
				sb.Append(" colour ").Append(image.color);
			if (!image.enabled)
				sb.Append(" hidden");
		}
		Renderer renderer = go.GetComponent<Renderer>();
		if (renderer != null && renderer.sharedMaterial != null)
			sb.Append(" material ").Append(renderer.sharedMaterial.name);
		InputField field = go.GetComponent<InputField>();
		if (field != null)
			sb.Append(" [").Append(field.text).Append(']');
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null)
			sb.Append(toggle.isOn ? " [x]" : " [ ]");
		Button button = go.GetComponent<Button>();
		if (button != null)
			sb.Append(button.interactable ? " (button)" : " (button, disabled)");
		sb.AppendLine();
		foreach (Transform c in Children(t))
			Show(c, depth + 1, sb);
	}
}
