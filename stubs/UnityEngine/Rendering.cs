// Stand-in for Unity's animation, audio, camera and rendering components: plain state holders, nothing
// is drawn or heard. Meshes keep vertices and triangles so combining and bounds are real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int fullPathHash;
	}

	public enum AnimatorControllerParameterType { Float = 1, Bool = 4 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		AnimatorStateInfo state;

		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
		public void SetBool(string name, bool value) => bools[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
		public void SetFloat(string name, float value) => floats[name] = value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

		// There is no controller: its parameters are the ones set so far.
		public AnimatorControllerParameter[] parameters =>
			bools.Keys.Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Bool })
				.Concat(floats.Keys.Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Float })).ToArray();

		// A short name is taken as a state of the base layer.
		public void Play(string stateName) => state.fullPathHash = StringToHash(stateName.Contains('.') ? stateName : "Base Layer." + stateName);
		public void Play(int stateNameHash, int layer, float normalizedTime) => state.fullPathHash = stateNameHash;

		// FNV-1a over the UTF-16 characters.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
	}

	public class AnimationClip : Object
	{
		// How long one play of the clip lasts (Unity's read-only length); 0: it plays until another is played.
		public float length;
	}

	public class AnimationState
	{
		public float speed = 1;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		string playing;
		float end;

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : states[name] = new AnimationState();

		public void AddClip(AnimationClip clip, string newName)
		{
			clip.name = newName;
			clips.Add(clip);
		}

		// A clip with a length stops at its end, as one that plays once does.
		public bool Play(string animation)
		{
			playing = animation;
			AnimationClip c = clips.Find(x => x.name == animation);
			end = c != null && c.length > 0 ? Time.time + c.length : float.MaxValue;
			return true;
		}

		public bool IsPlaying(string name) => enabled && playing == name && Time.time < end;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);

		// The first enabled camera tagged "MainCamera", else null, as in Unity.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
	}

	public static class RenderSettings
	{
		public static float fogStartDistance = 0, fogEndDistance = 300;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f);
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Sprite : Object { }

	public class Material : Object { }

	// material hands out the shared material (no per-renderer copy).
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial
		{
			get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}

		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}

		// Joins the meshes into this one, each vertex moved by its instance's matrix.
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				int first = v.Count;
				foreach (Vector3 p in c.mesh.vertices) v.Add(c.transform.MultiplyPoint3x4(p));
				foreach (int i in c.mesh.triangles) t.Add(first + i);
			}
			vertices = v.ToArray();
			triangles = t.ToArray();
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
	}
}
