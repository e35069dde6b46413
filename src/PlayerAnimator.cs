/*
 * Synchronises the owned player's animator parameters to remote copies through Photon's observed
 * stream.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour, IPunObservable {
	Animator animator;

	public Animator CurrentAnimator {
		set { animator = value;}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// Set through CurrentAnimator; until then nothing is written or read.
		if(animator == null) return;

		if(stream.isWriting) {
			// Values go out in a fixed order, four bools then five floats, and the reading branch
			// must consume them in exactly that order and with those types or the casts fail.
			stream.SendNext(animator.GetBool("water"));
			stream.SendNext(animator.GetBool("sleep"));
			stream.SendNext(animator.GetBool("jump"));
			stream.SendNext(animator.GetBool("climb"));
			stream.SendNext(animator.GetFloat("look"));
			stream.SendNext(animator.GetFloat("turn"));
			stream.SendNext(animator.GetFloat("vertical"));
			stream.SendNext(animator.GetFloat("horizontal"));
			stream.SendNext(animator.GetFloat("work"));
		} else {
			animator.SetBool("water", (bool)stream.ReceiveNext());
			animator.SetBool("sleep", (bool)stream.ReceiveNext());
			animator.SetBool("jump", (bool)stream.ReceiveNext());
			animator.SetBool("climb", (bool)stream.ReceiveNext());
			animator.SetFloat("look", (float)stream.ReceiveNext());
			animator.SetFloat("turn", (float)stream.ReceiveNext());
			animator.SetFloat("vertical", (float)stream.ReceiveNext());
			animator.SetFloat("horizontal", (float)stream.ReceiveNext());
			animator.SetFloat("work", (float)stream.ReceiveNext());
		}
	}

}
