/*
 * Switches the camera on this GameObject between normal and underwater rendering whenever its
 * height crosses y = 0. Underwater it uses the configured fog distances, the underwater culling
 * mask and a solid background in the fog color. The normal fog distances and culling mask are
 * captured in Start and restored on the way back up.
 */
using UnityEngine;

public class Underwater : MonoBehaviour
{
	[SerializeField]
	private float fogStart;
	[SerializeField]
	private float fogEnd;
	private bool isUnderwater;
	private float fogStartNormal;
	private float fogEndNormal;
	private Camera camera;
	private LayerMask defaultMask;
	[SerializeField]
	private LayerMask underwaterMask;

	private void Start()
	{
		camera = GetComponent<Camera>();
		defaultMask = camera.cullingMask;
		fogStartNormal = RenderSettings.fogStartDistance;
		fogEndNormal = RenderSettings.fogEndDistance;
	}

	private void LateUpdate()
	{
		// Acts only when the above-or-below state changes, not on every frame.
		if (transform.position.y < 0 != isUnderwater)
		{
			isUnderwater = transform.position.y < 0;
			if (isUnderwater)
			{
				SetUnderwater();
			}
			if (!isUnderwater)
			{
				SetNormal();
			}
		}
	}

	private void SetNormal()
	{
		RenderSettings.fogStartDistance = fogStartNormal;
		RenderSettings.fogEndDistance = fogEndNormal;
		camera.cullingMask = defaultMask;
		camera.clearFlags = CameraClearFlags.Skybox;
	}

	private void SetUnderwater()
	{
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		camera.cullingMask = underwaterMask;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = RenderSettings.fogColor;
	}
}
