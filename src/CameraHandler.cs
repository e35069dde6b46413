using UnityEngine;

/// <summary>
/// Camera rig on the player's child 1. Each LateUpdate places the camera for the mode that
/// PlayerUI.CameraSwitch leaves in CharacterProperties and pitches it by the Touchpad axis; in free
/// view (freezView off) the rig also turns around the player, which then does not turn itself.
/// </summary>
public class CameraHandler : MonoBehaviour
{
	[SerializeField] private CharacterProperties characterProperties;
	[SerializeField] private Transform cameraTransform;
	[SerializeField] private Transform headMan;
	[SerializeField] private Transform headWoman;
	[SerializeField] private Vector3 thirdPersonOffset;
	[SerializeField] private Vector3 aimingOffset;
	[SerializeField] private float minLook = -60f;
	[SerializeField] private float maxLook = 60f;

	private Animator animator;
	private float look;
	private float orbit;

	public Animator CurrentAnimator
	{
		set { animator = value; }
	}

	private void LateUpdate()
	{
		if (animator == null)
			return;

		Vector2 touchpad = TouchControls.MobileInput.GetAxis("Touchpad");
		look = Mathf.Clamp(look - touchpad.y * characterProperties.turnSpeed, minLook, maxLook);
		orbit = characterProperties.freezView ? 0f : orbit + touchpad.x * characterProperties.turnSpeed;
		transform.localRotation = Quaternion.Euler(look, orbit, 0f);

		if (characterProperties.firstPersonView)
			cameraTransform.position = (headMan.gameObject.activeInHierarchy ? headMan : headWoman).position;
		else if (characterProperties.isAiming)
			cameraTransform.localPosition = aimingOffset;
		else
			cameraTransform.localPosition = thirdPersonOffset;

		animator.SetFloat("look", look);
		animator.SetFloat("turn", touchpad.x);
	}
}
