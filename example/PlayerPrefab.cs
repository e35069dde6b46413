/*
 * Builds the Player object tree and wires each script's fields by name through Set. Create loads
 * the catalog, makes the shared CharacterProperties asset if there is none, numbers every catalog
 * item by its list position and hands Make to Engine.Asset. Make lays out the root, the two
 * models, camera rig, helper points and cameras, and the six hooks. It then builds the canvas from
 * PlayerUIPrefab, then each model's tools and fishing float, and last sets the fields of the
 * player scripts. Several scripts receive children by index, so the order in which children are
 * created is part of the layout.
 */
using System.Collections.Generic;
using UnityEngine;
using static Build;

/// <summary>
/// The "Player" prefab as the editor would save it: the body with its scripts, the man and woman
/// models with their clothes and tools, the hooks, the camera rig (child 1) and the UI canvas
/// (see PlayerUIPrefab). Also holds the shared CharacterProperties asset.
/// </summary>
public static class PlayerPrefab
{
	public static CharacterProperties Properties;

	/// <summary>
	/// Each name becomes a hidden child of both hands, capitalised and suffixed with _M or _W
	/// (hammer1 gives Hammer1_M), and fills the PlayerController field of the lowercase name with
	/// the same suffix.
	/// </summary>
	static readonly string[] toolNames = { "hammer1", "hammer2", "hammer3", "axe1", "axe2", "axe3", "torch1", "torch2", "torch3",
		"spear1", "spear2", "spear3", "spear4", "rog", "crowbar", "pistol" };

	public static GameObject Create()
	{
		Catalog.Load();
		if (Properties == null)
			Properties = Engine.Asset(() =>
			{
				CharacterProperties p = ScriptableObject.CreateInstance<CharacterProperties>();
				p.name = "CharacterProperties";
				p.moveSpeed = 2.5f;
				p.turnSpeed = 2f;
				p.jumpHeight = 5f;
				p.freezView = true;
				return p;
			});
		// itemId is reassigned to the item's index in Catalog.Items on every call.
		for (int i = 0; i < Catalog.Items.Count; i++)
			Catalog.Items[i].itemId = i;
		return Engine.Asset(Make);
	}

	static GameObject Make()
	{
		GameObject root = Build.Node("Player", null, typeof(Rigidbody), typeof(BoxCollider), typeof(BoxCollider), typeof(PhotonView),
			typeof(PlayerMotor), typeof(PlayerController), typeof(PlayerAnimator), typeof(PlayerSetup), typeof(PlayerStats),
			typeof(PlayerUI), typeof(Abserb), typeof(Building), typeof(Tools), typeof(CharacterClothes), typeof(AudioSource));
		root.layer = 8;
		Transform r = root.transform;
		// cols[0] and cols[1] are the two colliders in the order they were added: the solid body,
		// then the trigger handed to PlayerSetup.
		BoxCollider[] cols = root.GetComponents<BoxCollider>();
		cols[0].center = new Vector3(0, 0.9f, 0);
		// Centred at 0.9 with height 1.8, the body spans 0 to 1.8, so its bottom sits at the
		// root's origin.
		cols[0].size = new Vector3(0.6f, 1.8f, 0.6f);
		cols[1].isTrigger = true;
		cols[1].center = cols[0].center;
		// The trigger shares that centre and spans -0.1 to 1.9 in height, reaching 0.5 beyond the
		// body on each side.
		cols[1].size = new Vector3(1.6f, 2f, 1.6f);
		PlayerController pc = root.GetComponent<PlayerController>();

		GameObject man = Model("Man", r, pc);
		// Made between the two models, so Man is child 0, the rig child 1 and Woman child 2.
		Transform camRig = Build.Node("CameraRig", r, typeof(CameraHandler)).transform;
		GameObject woman = Model("Woman", r, pc);
		camRig.localPosition = new Vector3(0, 1.6f, 0);
		GameObject cam = Build.Node("Camera", camRig, typeof(Camera), typeof(Underwater));
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0.6f, -2.5f);
		// With the rig at 1.6, the camera sits 2.2 above the feet and 2.5 behind, pitched 20
		// degrees down.
		cam.transform.localRotation = Quaternion.Euler(20, 0, 0);
		// underwaterMask holds every layer but 4.
		Set(cam.GetComponent<Underwater>(), "fogStart", 0f, "fogEnd", 15f, "underwaterMask", (LayerMask)~(1 << 4));
		// The rain over the local player: it keeps its offset in the world while the player turns.
		GameObject rain = Build.Node("Rain", r, typeof(RainFollow));
		rain.transform.localPosition = new Vector3(0, 10f, 0);
		Transform headMan = man.transform.GetChild(0), headWoman = woman.transform.GetChild(0);
		// thirdPersonOffset is the camera's starting local position, (0, 0.6, -2.5), so the
		// third-person view begins where the camera was placed.
		Set(camRig.GetComponent<CameraHandler>(), "characterProperties", Properties, "cameraTransform", cam.transform, "headMan", headMan,
			"headWoman", headWoman, "thirdPersonOffset", cam.transform.localPosition, "aimingOffset", new Vector3(0.5f, 0.3f, -1.5f));

		TextMesh nick = Build.Node("Nickname", r, typeof(TextMesh), typeof(NickToFace)).GetComponent<TextMesh>();
		nick.transform.localPosition = new Vector3(0, 2.1f, 0);
		Transform worldTarget = Build.Node("WorldTarget", r).transform;
		worldTarget.localPosition = new Vector3(0, 1.2f, 1f);
		Transform dropPoint = Build.Node("DropPoint", r).transform;
		dropPoint.localPosition = new Vector3(0, 0.5f, 1.2f);
		GameObject sleepCam = Build.Node("SleepCamera", r, typeof(Camera));
		sleepCam.transform.localPosition = new Vector3(0, 3f, -1f);
		sleepCam.SetActive(false);
		GameObject equipCam = Build.Node("EquipmentCamera", r, typeof(Camera), typeof(EquipmentCamera));
		Set(equipCam.GetComponent<EquipmentCamera>(), "target", man.transform, "offset", new Vector3(0, 1f, 2.5f));
		equipCam.SetActive(false);

		// One hook set, at the hand, shared by both models: PlayerController's hookN_M and hookN_W.
		GameObject hookGo = Build.Node("Hook", r, typeof(Hook), typeof(LineRenderer));
		hookGo.transform.localPosition = new Vector3(0.4f, 1.2f, 0.5f);
		hookGo.GetComponent<LineRenderer>().enabled = false;
		GameObject[] hooks = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			hooks[i] = Build.Node("Hook" + (i + 1), hookGo.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(PhotonView), typeof(Float));
			BoxCollider c = hooks[i].GetComponent<BoxCollider>();
			c.isTrigger = true;
			c.size = new Vector3(0.2f, 0.2f, 0.2f);
			hooks[i].GetComponent<Rigidbody>().isKinematic = true;
			// Light enough that a quick tap's power of 2 leaves Hook's 0.1 units around the rod in one step.
			hooks[i].GetComponent<Rigidbody>().mass = 0.5f;
			Set(hooks[i].GetComponent<Float>(), "itHook", true, "endlesslive", true);
			hooks[i].SetActive(false);
			Set(pc, "hook" + (i + 1) + "_M", hooks[i], "hook" + (i + 1) + "_W", hooks[i]);
		}

		// The canvas comes before the tools and the Hook because PlayerUIPrefab.Make sets
		// CatchButton, ActionButton and HookPower, which are read below, and creates the Inventory
		// the floats need.
		GameObject canvas = PlayerUIPrefab.Make(root, cam.GetComponent<Camera>(), sleepCam, equipCam, dropPoint);
		Inventory inv = canvas.GetComponent<Inventory>();

		foreach (GameObject m in new[] { man, woman })
		{
			string s = m == man ? "_M" : "_W";
			Transform hand = m.transform.GetChild(1);
			GameObject rod = null;
			foreach (string t in toolNames)
			{
				GameObject tool = Build.Node(char.ToUpper(t[0]) + t.Substring(1) + s, hand);
				tool.SetActive(false);
				Set(pc, t + s, tool);
				// Without a "rog" entry, rod stays null and the float below cannot be made.
				if (t == "rog")
					rod = tool;
			}
			// The rod's float: Fishing on it, the bobber as its child 0 (shown by RpcFloatChange).
			GameObject fl = Build.Node("Float" + s, rod.transform, typeof(Fishing), typeof(LineRenderer));
			GameObject bob = Build.Node("FloatChild" + s, fl.transform, typeof(Rigidbody), typeof(PhotonView), typeof(BoxCollider));
			bob.GetComponent<Rigidbody>().isKinematic = true;
			bob.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
			bob.SetActive(false);
			fl.SetActive(false);
			Set(fl.GetComponent<Fishing>(), "defaultBtn", PlayerUIPrefab.CatchButton, "catchIcon", Build.Sprite("catchIcon"), "playerController", pc,
				"inventory", inv, "tCamera", cam.transform);
			Set(pc, "float" + s, fl, "floatChild" + s, bob);
		}

		Set(hookGo.GetComponent<Hook>(), "playerController", pc, "tCamera", cam.transform, "hookButton", PlayerUIPrefab.ActionButton,
			"powerImage", PlayerUIPrefab.HookPower, "hook", hooks);

				// Every layer except 2, 8, 10 and 16; 8 is the layer given to the root, so the
				// player's own layer is left out of the mask Tools and Inventory get.
				int hitMask = ~((1 << 2) | (1 << 8) | (1 << 10) | (1 << 16));
		// groundLayers 1 selects layer 0 only.
		Set(pc, "characterProperties", Properties, "playerStats", root.GetComponent<PlayerStats>(), "groundLayers", (LayerMask)1,
			"manObject", man, "womanObject", woman, "headMan", headMan, "headWoman", headWoman, "worldTarget", worldTarget);
		Set(root.GetComponent<PlayerSetup>(), "localComponents", new Behaviour[] { camRig.GetComponent<CameraHandler>(), root.GetComponent<PlayerStats>() },
			"localObjects", new[] { canvas, cam, rain }, "character1", new[] { man }, "character2", new[] { woman }, "nickname", nick, "trigger", cols[1]);
		Set(root.GetComponent<Tools>(), "playerCamera", cam.GetComponent<Camera>(), "hitDistance", 8f, "hitMask", (LayerMask)hitMask);
		Set(inv, "hitMask", (LayerMask)hitMask);

		List<BuildingObjects> elements = new List<BuildingObjects>();
		// One entry per catalog item marked isBuildiable; prefab and preview load from Resources
		// by item name and stay null when missing, and sort falls back to normal when the raw
		// entry has none.
		foreach (ItemPreview p in Catalog.Buildables)
			elements.Add(new BuildingObjects
			{
				name = p.itemName,
				prefab = Resources.Load("Prefabs/" + p.itemName) as GameObject,
				preview = Resources.Load("Preview/" + p.itemName) as GameObject,
				sort = Catalog.Sort(p.itemName)
			});
		Set(root.GetComponent<Building>(), "characterProperties", Properties, "buildingElements", elements, "inventory", inv,
			"cam", cam.transform, "layer", (LayerMask)((1 << 0) | (1 << 4)), "layerRemove", (LayerMask)((1 << 0) | (1 << 16)));

		Transform mt = man.transform, wt = woman.transform;
		// These indices follow Model: Man's child 2 is ManDefault, and Woman's children 2, 3 and 4
		// are the default top, shorts and hair; the catalog clothes come after them.
		Set(root.GetComponent<CharacterClothes>(), "manDefault", mt.GetChild(2).gameObject, "manClothes", Clothes(mt, CharacterType.Man),
			"womanDefaultLif", wt.GetChild(2).gameObject, "womanDefaultShort", wt.GetChild(3).gameObject,
			"womanDefaultHair", wt.GetChild(4).gameObject, "womanClothes", Clothes(wt, CharacterType.Woman));
		return root;
	}

	/// <summary>A model with its Animator and the animation event relay; children 0 head, 1 hand, then the default clothes.</summary>
	static GameObject Model(string name, Transform parent, PlayerController pc)
	{
		GameObject m = Build.Node(name, parent, typeof(Animator), typeof(AnimatorEvent));
		Set(m.GetComponent<AnimatorEvent>(), "controller", pc);
		Build.Node("Head" + name, m.transform).transform.localPosition = new Vector3(0, 1.7f, 0.1f);
		Build.Node("Hand" + (name == "Man" ? "_M" : "_W"), m.transform).transform.localPosition = new Vector3(0.4f, 1.1f, 0.3f);
		foreach (string d in name == "Man" ? new[] { "ManDefault" } : new[] { "WomanDefaultTop", "WomanDefaultShorts", "WomanDefaultHair" })
			Build.Node(d, m.transform);
		return m;
	}

	/// <summary>The catalog's clothes of that model and the unisex ones, hidden, named as their items.</summary>
	static GameObject[] Clothes(Transform model, CharacterType type)
	{
		List<GameObject> list = new List<GameObject>();
		foreach (ItemPreview p in Catalog.Items)
			if (p.itemClass == ItemClass.Equipment && (p.characterType == type || p.characterType == CharacterType.Unisex))
			{
				GameObject c = Build.Node(p.itemName, model);
				c.SetActive(false);
				list.Add(c);
			}
		return list.ToArray();
	}

}
