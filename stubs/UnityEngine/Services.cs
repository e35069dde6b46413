// Stand-in for Unity's runtime services (no renderer, no physics simulation): PlayerPrefs in a JSON file,
// Application settings from the environment, Resources registered by the host or read from files,
// SceneManager running the scene builders the host registered, Debug printing, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }
	public enum SystemLanguage { English, French, German, Portuguese, Russian }

	public static class Application
	{
		/// <summary>
		/// Unlike Unity's fixed per-app folder, this is read from PERSISTENT_DATA_PATH or a data
		/// folder under the working directory, created on each read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "data" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Settable here, unlike Unity, where platform is read-only; systemLanguage below stays
		/// English whatever the device uses.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
		public static string bundleIdentifier { get; } = "com.example.game";
		/// <summary>
		/// Only prints the link; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, string> strings = new(); }
		static Store s;
		static string file;

		// Read again whenever persistentDataPath points elsewhere.
		static Store S
		{
			get
			{
				string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (f != file)
				{
					file = f;
					s = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f), JsonUtility.Fields) : new Store();
				}
				return s;
			}
		}
		static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(s, JsonUtility.Fields));
		internal static void Reload() => file = null;

		public static bool HasKey(string key) => S.ints.ContainsKey(key) || s.strings.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
		/// <summary>
		/// Each setter writes the file at once, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		public static void SetInt(string key, int value) { S.strings.Remove(key); s.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { S.ints.Remove(key); s.strings[key] = value; Save(); }
		public static void DeleteKey(string key) { S.ints.Remove(key); s.strings.Remove(key); Save(); }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) => assets[path] = asset;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		// A registered asset of that type, else a TextAsset from Resources/<path>.json beside the program.
		public static Object Load(string path, Type type)
		{
			if (assets.TryGetValue(path, out Object o) && type.IsInstanceOfType(o)) return o;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine("[log] " + message);
		public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
	}

	public static class JsonUtility
	{
		internal static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// System.Text.Json also writes public properties, which Unity's serializer leaves out.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Fields);
		public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

		// As Unity's serializer reads: public fields of numbers, strings, [Serializable] classes, and arrays and lists of these.
		static object Read(JsonNode node, Type type)
		{
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (JsonNode n in node.AsArray()) list.Add(Read(n, item));
				if (!type.IsArray) return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (type.IsPrimitive || type == typeof(string)) return node.Deserialize(type);
			if (!type.IsDefined(typeof(SerializableAttribute), false)) return null;
			object o = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (node[f.Name] is JsonNode value && Read(value, f.FieldType) is object v) f.SetValue(o, v);
			return o;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static void AddScene(string name, Action build) => scenes[name] = build;

		// At once, also from inside a script's callback: the loop skips what is destroyed here.
		public static void LoadScene(string sceneName)
		{
			// Unity loads the scene in the next frame instead.
			if (!scenes.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not added");
				return;
			}
			foreach (GameObject g in Engine.objects.ToArray())
				if (g.transform.parent == null && !g.keep) Engine.Kill(g);
			Engine.Loading(build);
		}
	}
}
