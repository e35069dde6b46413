/*
 * Lets the local player place and remove raft pieces over the network. While building is on,
 * Update creates one networked preview from the selected entry, casts a ray from the camera each
 * frame and snaps the preview to a grid chosen by the piece's sort. BuildingClick then asks the
 * preview whether it fits, spends one item and has the game manager spawn the real piece at the
 * snapped position and rotation. RemoveClick removes the piece under the camera through the game
 * manager and refunds half its recipe. Permission comes from the master role or from the player's
 * custom properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Building : Photon.PunBehaviour 
{
	/// <summary>
	/// The building and removing flags live in the shared character properties, so any other reader
	/// sees the same mode.
	/// </summary>
	[SerializeField] private CharacterProperties characterProperties;
	public bool IsBuilding { get { return characterProperties.isBuilding; } set { characterProperties.isBuilding = value; } }
	public bool IsRemoving { get { return characterProperties.isRemoving; } set { characterProperties.isRemoving = value; } }

	/// <summary>
	/// The selected entry: its sort picks the snap rules, and its name is both the inventory item
	/// spent and the name passed to the spawn call.
	/// </summary>
	private BuildingObjects currentObject;
	[SerializeField] private List<BuildingObjects> buildingElements = new List<BuildingObjects>();
	/// <summary>
	/// Grid step for snapping, rewritten by ShowPreview for each sort before it is used.
	/// </summary>
	private float gridSize = 2f;
	/// <summary>
	/// Last snapped position; a new preview starts here and Build spawns the piece here.
	/// </summary>
	private Vector3 currentPosition;

	/// <summary>
	/// Yaw only, stepped by RotateClick through 0, 90, 180 and 270.
	/// </summary>
	private Vector3 currentRotation;
	/// <summary>
	/// The networked preview, null when none is shown; Build needs it to exist.
	/// </summary>
	private Transform currentPreview;
	[SerializeField] private Inventory inventory;
	[SerializeField] private Transform cam;
	private RaycastHit hit;
	private Vector3 offset;
	[SerializeField] private LayerMask layer;
	[SerializeField] private LayerMask layerRemove;
	private int currentIndex;

	private Transform raftHolder;

	private void Awake()
	{
		// Both tagged objects must exist when this wakes, or these lookups fail.
		raftHolder = GameObject.FindGameObjectWithTag ("Raft").transform;
		gameManager = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameManager> ();
	}

	void Start () 
	{
		currentIndex = 0;
		// The list needs at least one entry.
		currentObject = buildingElements [0];
		characterProperties.isBuilding = false;
		characterProperties.isRemoving = false;
	}

	bool CanBuild
	{
		get
		{
			// The master client may always build; other players need a boolean "CanBuild" entry in
			// their own custom properties.
			if (PhotonNetwork.isMasterClient) 
			{
				return true;
			} 
			else
			{
				return (bool)(PhotonNetwork.player.CustomProperties ["CanBuild"]);
			}
		}
	}

	bool CanDestroy
	{
		get
		{
			if (PhotonNetwork.isMasterClient) 
			{
				return true;
			} 
			else
			{
				return (bool)(PhotonNetwork.player.CustomProperties ["CanDestroy"]);
			}
		}
	}

	public void BuildingClick()
	{
		if (CanBuild) 
		{
			Build ();
		}
	}

	public void RotateClick()
	{
		currentRotation += new Vector3 (0, 90, 0);
		// After 270 the next step is 360, which wraps to 0, so yaw stays within four right angles.
		if(currentRotation.y > 270)
		{
			currentRotation.y = 0;
		}
	}

	private GameManager gameManager;

	public void RemoveClick()
	{
		if (CanDestroy) 
		{
			// Only hits on the remove layer within 15 units count. The player's own object is
			// skipped, and only objects with a PhotonView are removed, because its view ID goes
			// into the removal call.
			if (Physics.Raycast (cam.position, cam.forward, out hit, 15, layerRemove)) 
			{
				if (hit.transform != transform && hit.transform.GetComponent<PhotonView> ()) 
				{
					gameManager.CallRpcRemove (hit.transform.gameObject.name, hit.transform.localPosition, hit.transform.GetComponent<PhotonView> ().viewID);
					var item = hit.transform.GetComponent<CraftedItem> ();

					// Removal refunds half of each recipe material, with one inventory call and
					// one screen message per material; a piece with no recipe view is still
					// removed but refunds nothing.
					if(item.ItemView != null)
					{
						int ropeTakeOut = Mathf.RoundToInt (item.ItemView.ropesCount / 2);
						inventory.TakeItem ("Rope", ropeTakeOut);
						MessageArray.message.Add (Localization.GetText ("Rope") + " +" + ropeTakeOut);

						int woodTakeOut = Mathf.RoundToInt (item.ItemView.woodCount / 2);
						inventory.TakeItem ("Wood", woodTakeOut);
						MessageArray.message.Add (Localization.GetText ("Wood") + " +" + woodTakeOut);

						int logTakeOut = Mathf.RoundToInt (item.ItemView.logCount / 2);
						inventory.TakeItem ("Log", logTakeOut);
						MessageArray.message.Add (Localization.GetText ("Log") + " +" + logTakeOut);

						int scrapTakeOut = Mathf.RoundToInt (item.ItemView.scrapCount / 2);
						inventory.TakeItem ("Scrap", scrapTakeOut);
						MessageArray.message.Add (Localization.GetText ("Scrap") + " +" + scrapTakeOut);

						int leavesTakeOut = Mathf.RoundToInt (item.ItemView.leavesCount / 2);
						inventory.TakeItem ("Leaves", leavesTakeOut);
						MessageArray.message.Add (Localization.GetText ("Leaves") + " +" + leavesTakeOut);
					}
				}
			}
		}
	}

	/// <summary>
	/// On the first building frame, with no preview yet, entry 0 is spawned as the preview; later
	/// frames only move it. Leaving build mode destroys the preview over the network.
	/// </summary>
	void Update () 
	{
		if (characterProperties.isBuilding)
		{
			if (currentPreview == null)
			{
				ChangeCurrentBuilding (0);
			}
			else
			{
				StartPreview ();
			}
		} 
		else
		{
			if (currentPreview != null)
			{
				PhotonNetwork.Destroy (currentPreview.gameObject);
			}
		}
	}

	public void SelectBuild(string _name)
	{
		// Every entry with a matching name is selected in turn, so with duplicate names the last
		// one wins; an unknown name changes nothing.
		for (int i = 0; i < buildingElements.Count; i++) 
		{
			if (buildingElements [i].name == _name) 
			{
				ChangeCurrentBuilding (i);
				characterProperties.isBuilding = true;
			}
		}
	}

	private void ChangeCurrentBuilding(int _current)
	{
		currentIndex = _current;
		currentObject = buildingElements [_current];
		if (currentPreview != null) 
		{
			// The old preview is destroyed first, so each player has at most one preview on the
			// network.
			PhotonNetwork.Destroy (currentPreview.gameObject);
		}
		// The preview prefab is found by its name under the Preview resources folder and is
		// parented to the raft so it moves with it.
		GameObject go = PhotonNetwork.Instantiate ("Preview/" + currentObject.preview.name, currentPosition, Quaternion.Euler (currentRotation), 0);
		go.transform.SetParent (raftHolder);
		currentPreview = go.transform;
	}

	private void StartPreview()
	{
		// The preview follows hits on the build layer within 10 units; on a miss it stays where it
		// was.
		if (Physics.Raycast (cam.position, cam.forward, out hit, 10, layer) && hit.transform != transform) 
		{
			ShowPreview (hit);
		}
	}

	public void ShowPreview(RaycastHit _hit)
	{
		// Each sort picks an offset and a grid step: walls and fences shift one unit across the
		// axis they face, columns one unit on x and z, and free items snap to 0.1.
		switch (currentObject.sort) 
		{
		case ObjectSorts.column: 
			{
				offset = new Vector3 (1, 0, 1);
				gridSize = 2;
				break;
			}
		case ObjectSorts.wall: 
			{
				gridSize = 2;
				if (currentRotation.y == 0 || currentRotation.y == 180) 
				{
					offset = new Vector3 (0, 0, 1);
				} 
				else
				{
					offset = new Vector3 (1, 0, 0);
				}
				break;
			}
		case ObjectSorts.ladder: 
			{
				// An offset of 2 with a step of 2 lands on the same even lattice as no offset.
				offset = new Vector3 (2, 2, 2);
				gridSize = 2;
				break;
			}
		case ObjectSorts.normal: 
			{
				offset = new Vector3 (0, 0, 0);
				gridSize = 0.1f;
				break;
			}
		case ObjectSorts.decoration: 
			{
				offset = new Vector3 (0, 0, 0);
				gridSize = 0.1f;
				break;
			}
		case ObjectSorts.fence: 
			{
				gridSize = 2;
				if (currentRotation.y == 0 || currentRotation.y == 180) 
				{
					offset = new Vector3 (0, 0, 1);
				} 
				else
				{
					offset = new Vector3 (1, 0, 0);
				}
				break;
			}
		default:
			{
				offset = new Vector3 (2, 2, 2);
				gridSize = 2;
				break;
			}
		}

		// Snapping shifts the hit point by the offset, rounds it to multiples of the step and
		// shifts it back. For a wall at yaw 0 with a hit at (3.4, 0.2, 5.7): minus (0,0,1) gives
		// (3.4, 0.2, 4.7); divided by 2 that is (1.7, 0.1, 2.35), which rounds to (2, 0, 2); times
		// 2 gives (4, 0, 4), and adding the offset gives (4, 0, 5).
		currentPosition = _hit.point;
		currentPosition -= offset;
		currentPosition /= gridSize;
		currentPosition = new Vector3 (Mathf.Round (currentPosition.x), Mathf.Round (currentPosition.y), Mathf.Round (currentPosition.z));
		currentPosition *= gridSize;
		currentPosition += offset;

		currentPreview.localPosition = currentPosition;
		currentPreview.localEulerAngles = currentRotation;
	}

	private void Build()
	{
		PreviewObject prevObj = currentPreview.GetComponent<PreviewObject> ();
		// The preview's own overlap check decides fit, so a click on a red preview does nothing.
		if (prevObj.IsBuildiable) 
		{
			// The spawn starts only when at least one of the selected item is in the inventory,
			// and the count is then changed by -1.
			if (inventory.GetItemCount (buildingElements [currentIndex].name) >= 1) 
			{
				StartCoroutine (PlaceBuilding ());
				inventory.SetItemCount (buildingElements [currentIndex].name, -1);
			}

			// Build mode stays on while items remain. After the last one it ends and the hammer is
			// hidden, so Update then destroys the preview.
			if (inventory.GetItemCount(buildingElements[currentIndex].name) > 0)  
			{
				characterProperties.isBuilding = true;
			} 
			else
			{
				characterProperties.isBuilding = false;
				inventory.HideHammer ();
			}
		}
	}

	private IEnumerator PlaceBuilding ()
	{
		// The spawn request goes out at once; the wait after it holds nothing back.
		gameManager.CallRpcInstantiate (currentObject.name, currentPosition, currentRotation);
		yield return new WaitForSeconds (0.1f);
	}

	/// <summary>
	/// Photon calls this when the master changes, and the player then leaves the room.
	/// </summary>
	private void OnMasterClientSwitched()
	{
		PhotonNetwork.LeaveRoom (true);
	}

	/// <summary>
	/// Only the master saves the game state, before the delayed leave.
	/// </summary>
	public void LeaveGame()
	{
		if (PhotonNetwork.isMasterClient) 
		{
			gameManager.SaveData ();
		}
		StartCoroutine (Leave ());

	}

	public IEnumerator Leave()
	{
		yield return new WaitForSeconds (1.2f);
		PhotonNetwork.LeaveRoom (true);
	}
}

/// <summary>
/// One placeable entry: name must match the inventory item and the spawn name, preview names the
/// preview prefab, and sort selects the snapping and fit rules.
/// </summary>
[System.Serializable]
public class BuildingObjects
{
	public string name;
	public GameObject prefab;
	public GameObject preview;
	public ObjectSorts sort;
}
