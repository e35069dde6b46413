/*
 * Merges every single-material mesh under the source object into one new mesh per material, each
 * on its own child of the result object with a mesh collider, and then hides the source. The
 * source is moved to the origin during the merge so the baked vertices are relative to it, and the
 * result is placed back at the source's old position. Calling it again first clears the previous
 * results.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombine : MonoBehaviour {
	[SerializeField] GameObject sourceGO;
	[SerializeField] GameObject resultGO;

	public void Combine(){
		sourceGO.gameObject.SetActive(true);

		if (resultGO.transform.childCount > 0) {
			for (int i = 0; i < resultGO.transform.childCount; i++) {
				// Destroy takes effect at the end of the frame, so the child count does not shrink
				// during this loop.
				Destroy(resultGO.transform.GetChild(i).gameObject);
			}
		}


		// Store the current position so it can be reset after making the combined mesh
		Vector3 oldPos = sourceGO.transform.position;
		sourceGO.transform.position = Vector3.zero;

		// Collect mesh filters from the current object and all child objects
		MeshFilter[] meshFilters = sourceGO.GetComponentsInChildren<MeshFilter>();

		// Create a separate combine instance list for each material used
		Dictionary<Material, List<MeshFilter>> materialsToMeshFilters = new Dictionary<Material, List<MeshFilter>>();
		List<GameObject> tempResultGOs = new List<GameObject>();

		for (int i = 0; i < meshFilters.Length; i++) {
			MeshRenderer meshRenderer = meshFilters [i].GetComponent<MeshRenderer> ();
			Material[] mats = meshRenderer == null ? null : meshRenderer.sharedMaterials;
			// Meshes with no renderer or no material are skipped rather than merged.
			if (mats == null || mats.Length == 0) {
				continue;
			}

			if (mats.Length > 1) {
				// Reset the source object position
				sourceGO.transform.position = oldPos;

				// Exit if there are multiple materials used
				Debug.LogError("Objects with multiple materials on the same mesh are not supported.");
				return;
			}

			// A null material slot is skipped as well.
			Material mat = mats [0];
			if (mat == null) {
				continue;
			}

			// Create Look-Up entry for the current material
			if (materialsToMeshFilters.ContainsKey(mat)) {
				materialsToMeshFilters [mat].Add (meshFilters [i]);
			} else {
				materialsToMeshFilters.Add(mat, new List<MeshFilter>{meshFilters[i]});
			}
		}

		// Create CombineInstance for each material
		foreach (var kvp in materialsToMeshFilters)
		{
			List<MeshFilter> _meshFilters = kvp.Value;
			// An object's string form is its name followed by the type in parentheses, so only the
			// text before the first space is kept; the mesh instance id is appended below to keep
			// names distinct.
			string materialName = kvp.Key.ToString ().Split (' ') [0];

			CombineInstance[] combine = new CombineInstance[_meshFilters.Count];
			for (int i = 0; i < _meshFilters.Count; i++)
			{
				combine[i].mesh = _meshFilters[i].sharedMesh;
				// Each part's world matrix is baked in; with the source at the origin, these act
				// as offsets from the source.
				combine[i].transform = _meshFilters[i].transform.localToWorldMatrix;
			}

			Mesh newMesh = new Mesh ();
			newMesh.CombineMeshes (combine);

			materialName += "_" + newMesh.GetInstanceID(); 
			// A single group is named after the source; several groups are named by material.
			string goName = materialsToMeshFilters.Count > 1 ? "CombinedMeshes_" + materialName : "CombinedMeshes_" + sourceGO.gameObject.name;

			GameObject combineGO = new GameObject (goName);

			MeshFilter meshFilter = combineGO.AddComponent<MeshFilter> ();
			meshFilter.sharedMesh = newMesh;

			MeshRenderer renderer = combineGO.AddComponent<MeshRenderer> ();
			renderer.sharedMaterial = kvp.Key;

			tempResultGOs.Add (combineGO);
		}
		// Transfer the combined meshes to the result
		if (tempResultGOs.Count > 0) {
			foreach (GameObject go in tempResultGOs) {
				go.transform.parent = resultGO.transform;
				go.AddComponent<MeshCollider> ();
			}
			// Disable the transferred meshes in the source object
			sourceGO.gameObject.SetActive (false);

			// Reset the source object position
			sourceGO.transform.position = oldPos;
			resultGO.transform.position = oldPos;

			// The result becomes a child of this object and keeps its world position.
			resultGO.transform.SetParent (transform);
		} else {
			sourceGO.transform.position = oldPos;
		}
	}
}
