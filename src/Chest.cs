/*
 * Opens and closes a networked chest. ChestSwitch asks every client by RPC to flip chestState and
 * play the matching animation, while OnPhotonSerializeView streams the crafted item's string value
 * and the open state.
 */
using UnityEngine;
using Photon;

public class Chest : PunBehaviour, IPunObservable
{
	[SerializeField]
	private Animation animation;
	private CraftedItem craftedItem;
	private bool chestState;

	private void Awake()
	{
		craftedItem = GetComponent<CraftedItem>();
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(craftedItem.SomeStringValue);
			stream.SendNext(chestState);
		}
		else
		{
			// Reads must follow the write order above: the string, then the bool.
			craftedItem.SomeStringValue = (string)stream.ReceiveNext();
			chestState = (bool)stream.ReceiveNext();
		}
	}

	public bool ChestSwitch()
	{
		photonView.RPC("RpcChest", PhotonTargets.All);

		return chestState;
	}

	[PunRPC]
	private void RpcChest()
	{
		if (chestState == true)
		{
			animation.Play("ChestClose");
			chestState = false;
		}
		else
		{
			animation.Play("ChestOpen");
			chestState = true;
		}
	}
}
