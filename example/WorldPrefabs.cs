/*
 * Registers each world prefab with Resources under a path, with a builder delegate wrapped by
 * Engine.Asset. It covers the shark, each buildable in Catalog.Buildables as a part and as a
 * preview, and the pick-up items. Register makes the shared cube mesh and the three materials
 * before anything else, because Model reads cube and wood whenever a builder runs. Part, Preview
 * and Item assemble their objects from Model (the visible box) and Box (the collider). Their sizes
 * and offsets come from Size and Centre by the part's ObjectSorts, so a part's model, collider and
 * preview stay the same shape.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The prefabs of the world that the game asks Resources and PhotonNetwork for: the shark, the building
/// parts and their previews, the drifting items, and the preview materials.
/// </summary>
public static class WorldPrefabs
{
	/// <summary>The items GameManager spawns on the sea.</summary>
	public static readonly string[] Drifting = { "Barrel", "PalmResources", "Wood", "Leaves", "Scrap" };

	/// <summary>
	/// Matched against the part's tag from Catalog.Tag, not its item name; a match makes the part a
	/// station.
	/// </summary>
	static readonly string[] stations = { "Hammock", "Cooking", "Filter", "Chest", "Torch", "PalmTree", "PotatoTree", "FishTrap", "Sawmill", "Mill", "Stove", "WaterWhell" };
	/// <summary>
	/// Set only by Register; a Model call before it leaves the mesh and material null.
	/// </summary>
	static Material wood;
	static Mesh cube;

	public static void Register()
	{
		// Bits 0, 1 and 2 of vertex index i give x, y and z as -0.5 or 0.5, e.g. i = 5 (binary
		// 101) gives (0.5, -0.5, 0.5), a unit cube centred on the origin with two triangles per
		// face.
		cube = new Mesh
		{
			name = "Cube",
			vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f)).ToArray(),
			triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }
		};
		// The materials are registered before wood is loaded back from the same path.
		foreach (string m in new[] { "PreviewRed", "PreviewGreen", "Wood" })
			Resources.Register("Materials/" + m, new Material { name = m });
		wood = Resources.Load("Materials/Wood") as Material;
		Asset("Shark", Shark);
		foreach (ItemPreview item in Catalog.Buildables)
		{
			// A foreach variable is fresh in each iteration, so every lambda keeps its own item.
			Asset("Prefabs/" + item.itemName, () => Part(item));
			Asset("Preview/" + item.itemName, () => Preview(item.itemName));
		}
		// The five drifting items plus ItemBox, SharkMeat and Palm.
		foreach (string name in Drifting.Concat(new[] { "ItemBox", "SharkMeat", "Palm" }))
			Asset("Prefabs/Items/" + name, () => Item(name));
	}

	static void Asset(string path, Func<GameObject> build)
	{
		Resources.Register(path, Engine.Asset(build));
	}

	/// <summary>A box model (mesh and renderer) as a child, for the combined raft and the tests that look.</summary>
	public static GameObject Model(string name, Transform parent, Vector3 size, Vector3 centre)
	{
		// The mesh and material are assigned as shared assets, so all models use the same cube
		// and, until replaced, the same wood material.
		GameObject go = Build.Node(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().sharedMesh = cube;
		go.GetComponent<MeshRenderer>().sharedMaterial = wood;
		// The cube is one unit on each side, so the scale equals the box size in the parent's
		// space.
		go.transform.localScale = size;
		go.transform.localPosition = centre;
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 size, Vector3 centre, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = centre;
		box.isTrigger = trigger;
		return box;
	}

	static GameObject Shark()
	{
		// The trigger box and the model are 0.8 by 0.8 by 3 along z.
		GameObject go = Build.Node("Shark", null, typeof(SharkController), typeof(Animation), typeof(AudioSource), typeof(PhotonView));
		Box(go, new Vector3(0.8f, 0.8f, 3), Vector3.zero, true);
		Model("Model", go.transform, new Vector3(0.8f, 0.8f, 3), Vector3.zero);
		GameObject particle = Build.Node("WoodParticle", go.transform);
		Build.Set(go.GetComponent<SharkController>(), "woodParticle", particle);
		go.GetComponent<Animation>().clip = new AnimationClip { name = "SharkIdle" };
		go.GetComponent<Animation>().AddClip(new AnimationClip { name = "SharkDie", length = 3 }, "SharkDie");
		GameObject head = Build.Node("Head", go.transform, typeof(SharkHead));
		// z 1.5 is half the body's length of 3, which puts the head at the front end.
		head.transform.localPosition = new Vector3(0, 0, 1.5f);
		Box(head, new Vector3(0.6f, 0.6f, 0.6f), Vector3.zero, true);
		Build.Set(head.GetComponent<SharkHead>(), "shark", go.GetComponent<SharkController>());
		return go;
	}

	/// <summary>
	/// Floor-like sorts are 2 by 0.2 by 2, walls and fences 2 by 2 by 0.2, columns and ladders 0.3
	/// by 2 by 0.3; any other sort is a unit cube.
	/// </summary>
	static Vector3 Size(ObjectSorts sort)
	{
		switch (sort)
		{
			case ObjectSorts.foundation:
			case ObjectSorts.roof:
			case ObjectSorts.bridge:
			case ObjectSorts.hoist:
				return new Vector3(2, 0.2f, 2);
			case ObjectSorts.wall:
			case ObjectSorts.fence:
				return new Vector3(2, 2, 0.2f);
			case ObjectSorts.column:
			case ObjectSorts.ladder:
				return new Vector3(0.3f, 2, 0.3f);
		}
		return Vector3.one;
	}

	static Vector3 Centre(ObjectSorts sort)
	{
		Vector3 size = Size(sort);
		// A foundation (0.2 high) is centred at y -0.1, so its top is at 0; a roof sits at y 2,
		// the height of a wall; the others stand on the origin at half height, e.g. a wall at y 1
		// and a unit cube at 0.5.
		return sort == ObjectSorts.foundation ? new Vector3(0, -0.1f, 0) : sort == ObjectSorts.roof ? new Vector3(0, 2, 0) : new Vector3(0, size.y / 2, 0);
	}

	/// <summary>
	/// A building part: a station (layer 16 trigger with its component and objects) or a plain part;
	/// parts that keep no state (walls, roofs, decorations...) are static and go into the combined raft.
	/// </summary>
	static GameObject Part(ItemPreview item)
	{
		string name = item.itemName, tag = Catalog.Tag(name);
		ObjectSorts sort = Catalog.Sort(name);
		GameObject go = Build.Node(name, null, typeof(CraftedItem), typeof(PhotonView));
		go.tag = tag;
		Build.Set(go.GetComponent<CraftedItem>(), "itemPreview", item);
		Model("Model", go.transform, Size(sort), Centre(sort));
		bool station = stations.Contains(tag);
		// A station gets a 3 by 2 by 3 trigger centred at y 1, spanning y 0 to 2, instead of the
		// solid box matching its model.
		Box(go, station ? new Vector3(3, 2, 3) : Size(sort), station ? Vector3.up : Centre(sort), station);
		// Marked static only when not a station and not tagged Foundation or Defence.
		go.isStatic = !station && tag != "Foundation" && tag != "Defence";
		if (!station)
			return go;
		// Layer 16 is set on stations only; plain parts returned above keep the default layer.
		go.layer = 16;
		// Makes a named child of the part, active or inactive as asked.
		Func<string, bool, GameObject> child = (n, on) =>
		{
			GameObject c = Build.Node(n, go.transform);
			c.SetActive(on);
			return c;
		};
		// Stations not listed here, such as Hammock, get only the trigger and layer; Torch and
		// WaterWhell get a child but no extra component.
		switch (tag)
		{
			case "Torch":
				child("Fire", false);
				break;
			case "WaterWhell":
				child("Wheel", false);
				break;
			case "Sawmill":
				Build.Set(go.AddComponent<Sawmill>(), "workingObject", child("Working", false));
				break;
			case "Mill":
				Build.Set(go.AddComponent<Mill>(), "workingObject", child("Working", false));
				break;
			case "Stove":
				Build.Set(go.AddComponent<Stove>(), "workingObject", child("Working", false));
				break;
			case "PotatoTree":
				GameObject potato = child("Potato", true);
				// The potato child is active but scaled to zero, so it is hidden until something
				// scales it.
				potato.transform.localScale = Vector3.zero;
				Build.Set(go.AddComponent<GrowPotato>(), "potatoObj", potato.transform);
				break;
			case "PalmTree":
				Growing growing = go.AddComponent<Growing>();
				Build.Set(growing, "palmPosition", child("PalmPosition", true).transform);
				GameObject palm = child("Palm", true);
				// The palm's solid collider is 0.5 by 4 by 0.5 centred at y 2, spanning y 0 to 4,
				// and starts at zero scale.
				Box(palm, new Vector3(0.5f, 4, 0.5f), new Vector3(0, 2, 0), false);
				palm.transform.localScale = Vector3.zero;
				Build.Set(growing, "palmObj", palm.transform);
				break;
			case "Filter":
				Filtr filter = go.AddComponent<Filtr>();
				Build.Set(filter, "fireObject", child("Fire", false));
				Build.Set(filter, "bobObject", child("Bob", false));
				break;
			case "Cooking":
				Cooking cooking = go.AddComponent<Cooking>();
				foreach (string f in new[] { "fire", "meat", "fish", "potato", "shark" })
					Build.Set(cooking, f + "Object", child(char.ToUpper(f[0]) + f.Substring(1), false));
				break;
			case "Chest":
				// The Animation is added to the chest object itself.
				Build.Set(go.AddComponent<Chest>(), "animation", go.AddComponent<Animation>());
				break;
			case "FishTrap":
				Build.Set(go.AddComponent<FishTrap>(), "fishObject", child("Fish", false));
				break;
		}
		return go;
	}

	/// <summary>
	/// The ghost of a part while building: PreviewObject on a trigger box, with a second PreviewObject
	/// ("Check") that looks for the part it must stand on.
	/// </summary>
	static GameObject Preview(string name)
	{
		ObjectSorts sort = Catalog.Sort(name);
		GameObject go = Build.Node(name, null, typeof(PreviewObject), typeof(Rigidbody), typeof(PhotonView));
		// Layer 2 is Unity's built-in Ignore Raycast layer, which default raycasts skip.
		go.layer = 2;
		// Unity sends trigger events only when a Rigidbody is involved; kinematic keeps physics
		// from moving the ghost.
		go.GetComponent<Rigidbody>().isKinematic = true;
		// The trigger is 90% of the part, e.g. a foundation's 2 by 2 becomes 1.8 by 1.8. A ghost
		// flush against a full-size neighbour two units away then leaves a 0.1 gap on that side.
		Box(go, Size(sort) * 0.9f, Centre(sort), true);
		PreviewObject preview = go.GetComponent<PreviewObject>();
		Build.Set(preview, "sort", sort);
		GameObject graphics = Build.Node("Graphics", go.transform);
		// The preview model starts with the PreviewRed material instead of wood.
		Model("Model", graphics.transform, Size(sort), Centre(sort)).GetComponent<MeshRenderer>().sharedMaterial = Resources.Load("Materials/PreviewRed") as Material;
		Build.Set(preview, "graphics", graphics.transform);
		GameObject check = Build.Node("Check", go.transform, typeof(PreviewObject));
		check.layer = 2;
		// Check's box is 0.2 high, so at y -0.2 it spans -0.3 to -0.1 below the part's origin; for
		// a roof it stays at the origin.
		check.transform.localPosition = sort == ObjectSorts.roof ? Vector3.zero : new Vector3(0, -0.2f, 0);
		Box(check, new Vector3(0.5f, 0.2f, 0.5f), Vector3.zero, true);
		Build.Set(check.GetComponent<PreviewObject>(), "second", true);
		Build.Set(check.GetComponent<PreviewObject>(), "graphics", graphics.transform);
		Build.Set(preview, "childCollider", check.GetComponent<PreviewObject>());
		return go;
	}

	/// <summary>
	/// A pick-up on layer 10 tagged with its item name: drifting ones float (Barrel and PalmResources
	/// give their loot through Abserb), the item box keeps its wear, a cut palm lies on the raft.
	/// </summary>
	static GameObject Item(string name)
	{
		GameObject go = Build.Node(name, null, typeof(Rigidbody), typeof(PhotonView));
		// A cut Palm is tagged PalmResources, the same tag as the drifting PalmResources item.
		go.tag = name == "Palm" ? "PalmResources" : name;
		go.layer = 10;
		Box(go, new Vector3(0.6f, 0.6f, 0.6f), Vector3.zero, false);
		Model("Model", go.transform, new Vector3(0.6f, 0.6f, 0.6f), Vector3.zero);
		if (name == "Palm")
		{
			// The palm is kinematic and gets no Float, so it neither drifts nor falls.
			go.GetComponent<Rigidbody>().isKinematic = true;
			return go;
		}
		Float f = go.AddComponent<Float>();
		// Drifting items get speed 0.5; ItemBox and SharkMeat get 0.
		Build.Set(f, "speed", Drifting.Contains(name) ? 0.5f : 0f);
		if (name == "ItemBox")
		{
			go.AddComponent<Pickupble>();
			// The item box alone gets Pickupble and has endlesslive set.
			Build.Set(f, "endlesslive", true);
		}
		return go;
	}
}
