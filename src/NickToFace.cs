using UnityEngine;

/// <summary>
/// Keeps the nickname turned the way Camera.main looks, so it reads the right way round.
/// </summary>
public class NickToFace : MonoBehaviour
{
	private void LateUpdate()
	{
		if (Camera.main != null)
			transform.rotation = Camera.main.transform.rotation;
	}
}
