using System.Collections;
using UnityEngine;

/// <summary>
/// A station that turns one input into its product (Sawmill, Mill, Stove). ImWorking and
/// WorkProgress live in the CraftedItem, so they sync and save with it. Inventory.ActivateButton
/// starts it, and collects once WorkProgress reaches 1.
/// </summary>
public abstract class WorkStation : Photon.PunBehaviour, IPunObservable
{
	public bool ImWorking
	{
		get { return craftedItem.SomeBoolValue; }
		set { craftedItem.SomeBoolValue = value; }
	}
	public float WorkProgress
	{
		get { return craftedItem.SomeFloatValue; }
		set { craftedItem.SomeFloatValue = value; }
	}

	[SerializeField] private GameObject workingObject;
	[SerializeField] private float stepTime = 5f;

	private Collider collider;
	private CraftedItem craftedItem;

	#region Public Methods

	/// <summary>
	/// Starts only when idle; any call while working switches it off.
	/// </summary>
	public void SwitchState(bool switcher)
	{
		if (switcher && !ImWorking)
			photonView.RPC("Switch", PhotonTargets.AllBuffered, switcher, 0f);
		else if (ImWorking)
			photonView.RPC("Off", PhotonTargets.AllBuffered, switcher);
	}

	#endregion

	#region RPCs

	/// <summary>
	/// Ends the run and resets the state; toggling the collider makes the player's trigger see the
	/// station anew. The master client clears the view's buffered calls, so they don't pile up.
	/// </summary>
	[PunRPC]
	protected void Off(bool switcher)
	{
		collider.enabled = false;
		StopAllCoroutines();
		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.RemoveRPCs(photonView);
		ImWorking = switcher;
		WorkProgress = 0f;
		workingObject.SetActive(false);
		collider.enabled = true;
	}

	/// <summary>
	/// Runs as a coroutine on every client: progress rises by 0.1 every stepTime seconds until it
	/// passes 1, with the working object shown meanwhile.
	/// </summary>
	[PunRPC]
	protected IEnumerator Switch(bool switcher, float progress)
	{
		ImWorking = switcher;
		workingObject.SetActive(switcher);

		while (progress <= 1f)
		{
			progress += 0.1f;
			WorkProgress = progress;
			yield return new WaitForSeconds(stepTime);
		}

		collider.enabled = false;
		workingObject.SetActive(false);
		collider.enabled = true;
	}

	#endregion

	#region Lifecycle

	private void Awake()
	{
		craftedItem = GetComponent<CraftedItem>();
		collider = GetComponent<BoxCollider>();
		workingObject.SetActive(false);
	}

	/// <summary>
	/// The master client resumes a station saved while working from its progress, buffered for late
	/// joiners.
	/// </summary>
	private void Start()
	{
		if (ImWorking && PhotonNetwork.isMasterClient)
			photonView.RPC("Switch", PhotonTargets.AllBuffered, ImWorking, WorkProgress);
	}

	#endregion

	#region Photon.PunBehaviour

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(craftedItem.SomeBoolValue);
			stream.SendNext(craftedItem.SomeFloatValue);
		}
		else
		{
			craftedItem.SomeBoolValue = (bool)stream.ReceiveNext();
			craftedItem.SomeFloatValue = (float)stream.ReceiveNext();
		}
	}

	#endregion
}
