using UnityEngine;

/// <summary>
/// Player state and tuning in one asset, shared by GameManager, PlayerController, PlayerUI,
/// Building and CameraHandler.
/// </summary>
public class CharacterProperties : ScriptableObject
{
	public bool isBuilding;
	public bool isRemoving;
	public bool isGround;
	public bool isJumping;
	public bool freezView;
	public bool isAiming;
	public bool firstPersonView;
	public float moveSpeed;
	public float turnSpeed;
	public float jumpHeight;
}
