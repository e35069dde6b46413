/*
 * Runs a networked cooking fire whose state lives on the sibling CraftedItem: the working flag,
 * food type and progress, exposed as ImWorking, CookType and WorkProgress and streamed in bool,
 * float, int order. SwitchState lights the fire with a buffered Switch RPC or puts it out with a
 * buffered Off RPC, so clients joining later replay the latest change. Switch shows the food model
 * and advances progress in a timed loop. Off stops that loop and resets everything, and on the
 * master it also clears the buffered RPCs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;

public class Cooking : PunBehaviour, IPunObservable
{
	private CraftedItem craftedItem;
	[SerializeField]
	private GameObject fireObject;
	[SerializeField]
	private GameObject meatObject;
	[SerializeField]
	private GameObject fishObject;
	[SerializeField]
	private GameObject potatoObject;
	[SerializeField]
	private GameObject sharkObject;
	private Collider collider;

	public bool ImWorking
	{
		get
		{
			return craftedItem.SomeBoolValue;
		}
		set
		{
			craftedItem.SomeBoolValue = value;
		}
	}

	public int CookType
	{
		get
		{
			return craftedItem.SomeIntValue;
		}
		set
		{
			craftedItem.SomeIntValue = value;
		}
	}

	public float WorkProgress
	{
		get
		{
			return craftedItem.SomeFloatValue;
		}
		set
		{
			craftedItem.SomeFloatValue = value;
		}
	}


	private void Awake()
	{
		craftedItem = GetComponent<CraftedItem>();
		collider = GetComponent<BoxCollider>();
		// The fire starts hidden, and only Switch with a true flag shows it.
		fireObject.SetActive(false);
	}

	private void Start()
	{
		// The master client replays a fire that is already working when spawned to everyone as a
		// buffered RPC so that late joiners see it.
		if (ImWorking && PhotonNetwork.isMasterClient)
		{
			photonView.RPC("Switch", PhotonTargets.AllBuffered, craftedItem.SomeBoolValue, craftedItem.SomeFloatValue, craftedItem.SomeIntValue);
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(craftedItem.SomeBoolValue);
			stream.SendNext(craftedItem.SomeFloatValue);
			stream.SendNext(craftedItem.SomeIntValue);
		}
		else
		{
			craftedItem.SomeBoolValue = (bool)stream.ReceiveNext();
			craftedItem.SomeFloatValue = (float)stream.ReceiveNext();
			craftedItem.SomeIntValue = (int)stream.ReceiveNext();
		}
	}

	public void SwitchState(bool switcher, int typeOb)
	{
		// Lighting needs an idle fire and always starts from progress 0. Any call while the fire
		// is working goes to Off, whatever the flag is.
		if (switcher == true && !ImWorking)
		{
			photonView.RPC("Switch", PhotonTargets.AllBuffered, switcher, 0f, typeOb);
		}
		else if (ImWorking)
		{
			photonView.RPC("Off", PhotonTargets.AllBuffered, switcher);
		}
	}

	[PunRPC]
	private void Off(bool switcher)
	{
		collider.enabled = false;
		StopAllCoroutines();
		// Removing this view's buffered RPCs, including the Switch that lit the fire, keeps later
		// joiners from relighting it.
		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.RemoveRPCs(photonView);
		ImWorking = switcher;
		WorkProgress = 0f;
		CookType = 0;
		fireObject.SetActive(false);
		fishObject.SetActive(false);
		meatObject.SetActive(false);
		potatoObject.SetActive(false);
		sharkObject.SetActive(false);
		collider.enabled = true;
	}

	[PunRPC]
	private IEnumerator Switch(bool switcher, float progress, int _type)
	{
		if(craftedItem.SomeBoolValue != switcher)
		{
			craftedItem.SomeBoolValue = switcher;
		}

		if (craftedItem.SomeIntValue != _type)
		{
			craftedItem.SomeIntValue = _type;
		}

		// Type 0 hides all four food models and 1 to 4 show exactly one. Any other value leaves
		// them as they were.
		switch (_type)
		{

			case 0:
				fishObject.SetActive(false);
				meatObject.SetActive(false);
				potatoObject.SetActive(false);
				sharkObject.SetActive(false);
				break;
			case 1:
				fishObject.SetActive(true);
				meatObject.SetActive(false);
				potatoObject.SetActive(false);
				sharkObject.SetActive(false);
				break;
			case 2:
				fishObject.SetActive(false);
				meatObject.SetActive(true);
				potatoObject.SetActive(false);
				sharkObject.SetActive(false);
				break;
			case 3:
				fishObject.SetActive(false);
				meatObject.SetActive(false);
				potatoObject.SetActive(true);
				sharkObject.SetActive(false);
				break;
			case 4:
				fishObject.SetActive(false);
				meatObject.SetActive(false);
				potatoObject.SetActive(false);
				sharkObject.SetActive(true);
				break;
		}

		if (switcher)
		{
			fireObject.SetActive(switcher);
		}

		// Progress rises by 0.1 every 7 seconds while it is at most 1. From 0 that is eleven waits
		// up to 1.1, about 77 seconds, though float rounding near 1.0 can end it a step sooner. A
		// replay from Start resumes from the stored progress.
		while (progress <= 1f)
		{
			progress += 0.1f;
			craftedItem.SomeFloatValue = progress;
			yield return new WaitForSeconds(7f);
		}

		collider.enabled = false;
		fireObject.SetActive(false);
		collider.enabled = true;
	}
}
