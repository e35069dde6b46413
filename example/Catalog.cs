/*
 * Reads the Items text resource as JSON and turns each object of its "items" array into an
 * ItemPreview, copying each property whose name matches a public field and ignoring the rest. The
 * raw objects are kept by item name, so Tag and Sort can read keys that have no field. Load must
 * run before Items, Buildables, Tag or Sort are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The item catalog of src/Resources/Items.json as the ItemPreview assets the editor would hold, with
/// blank placeholder icons. Each entry's "tag" and "sort" say how its building part is made.
/// </summary>
public static class Catalog
{
	public static List<ItemPreview> Items;
	static Dictionary<string, JsonElement> raw;

	public static void Load()
	{
		// Later calls return at once and keep the same objects.
		if (Items != null)
			return;
		raw = new Dictionary<string, JsonElement>();
		Items = Engine.Asset(() =>
		{
			List<ItemPreview> list = new List<ItemPreview>();
			foreach (JsonElement e in JsonDocument.Parse(Resources.Load<TextAsset>("Items").text).RootElement.GetProperty("items").EnumerateArray())
			{
				ItemPreview p = ScriptableObject.CreateInstance<ItemPreview>();
				foreach (JsonProperty jp in e.EnumerateObject())
				{
					FieldInfo f = typeof(ItemPreview).GetField(jp.Name);
					if (f != null)
						f.SetValue(p, Value(jp.Value, f.FieldType));
				}
				p.name = p.itemName;
				p.itemIcon = Build.Sprite(p.itemName);
				p.itemIconWoman = Build.Sprite(p.itemName + "Woman");
				raw[p.itemName] = e.Clone();
				list.Add(p);
			}
			return list;
		});
	}

	static object Value(JsonElement v, Type t)
	{
		if (t.IsEnum)
			return Enum.Parse(t, v.GetString());
		if (t == typeof(string))
			return v.GetString();
		if (t == typeof(bool))
			return v.GetBoolean();
		// Other field types are read as numbers and converted; an int field given 2.7 gets 3, and
		// one given 2.5 gets 2, as Convert rounds half to even.
		return Convert.ChangeType(v.GetDouble(), t);
	}

	public static IEnumerable<ItemPreview> Buildables
	{
		get { return Items.Where(i => i.isBuildiable); }
	}

	public static string Tag(string name)
	{
		return raw[name].TryGetProperty("tag", out JsonElement t) ? t.GetString() : "Untagged";
	}

	public static ObjectSorts Sort(string name)
	{
		return raw[name].TryGetProperty("sort", out JsonElement s) ? Enum.Parse<ObjectSorts>(s.GetString()) : ObjectSorts.normal;
	}
}
