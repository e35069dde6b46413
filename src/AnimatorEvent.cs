/*
 * Forwards an animation event to the assigned controller's climb-up handler.
 */
using UnityEngine;

public class AnimatorEvent : MonoBehaviour {
	[SerializeField] PlayerController controller;
	public void ClimbUp() {
		controller.ClimbUp();
	}
}
