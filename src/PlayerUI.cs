/*
 * Drives the player's screen interface: it toggles the inventory, crafting, reward, chat,
 * settings, admin and death panels, fills localized labels, cycles and saves the camera mode, and
 * keeps auto-hook in PlayerPrefs and Float.autoHook. Most toggles share one pattern. Opening
 * enables the blur, hides the controller and button panel and closes settings, and closing
 * reverses it. controllerView is found in Start, so the toggles that use it need Start to have
 * run. The master client also gets a player list for granting build and destroy rights and for
 * kicking players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerUI : MonoBehaviour
{
	[SerializeField]
	private CharacterProperties characterProperties;
	[SerializeField]
	private GameObject adminPanelBtn;
	/// <summary>
	/// Rows spawned by the last ShowAdminPanel call, destroyed before the list is rebuilt.
	/// </summary>
	private List<GameObject> playersList = new List<GameObject>();
	[SerializeField]
	private GameObject playerListItemPrefab;
	[SerializeField]
	private Transform playerListContainer;
	[SerializeField]
	private GameObject[] hidedUi;
	[Header("Panels showing setup")]
	[SerializeField]
	private Behaviour blurEffect;
	[SerializeField]
	private Inventory inventory;
	[SerializeField]
	private Animator inventoryShowAnimation;
	[SerializeField]
	private Animator craftingAnimator;
	[SerializeField]
	private GameObject inventoryPanel;
	[SerializeField]
	private GameObject craftingPanel;
	[SerializeField]
	private GameObject rewardPanel;
	[SerializeField]
	private GameObject settingPanel;
	[SerializeField]
	private GameObject usingPanel;
	[SerializeField]
	private GameObject equipmentPanel;
	[SerializeField]
	private GameObject equipmentCamera;
	[SerializeField]
	private GameObject chatPanel;
	[SerializeField]
	private GameObject deathPanel;
	[SerializeField]
	private GameObject buttonPanel;
	/// <summary>
	/// Found by tag in Start rather than set in the inspector.
	/// </summary>
	private GameObject controllerView;
	[SerializeField]
	private Text componentsText;
	[SerializeField]
	private Text toolsText;
	[SerializeField]
	private Text buildsText;
	[SerializeField]
	private Text equipText;
	[SerializeField]
	private Text leavesText;
	[SerializeField]
	private Text ropeText;
	[SerializeField]
	private Text woodText;
	[SerializeField]
	private Text logText;
	[SerializeField]
	private Text scrapText;
	[SerializeField]
	private Text seedText;
	[SerializeField]
	private Text deathHeaderText;
	[SerializeField]
	private Text deathLabelText1;
	[SerializeField]
	private Text deathLabelText2;
	[SerializeField]
	private Text deathLabelText3;
	[SerializeField]
	private Text deathInfoText1;
	[SerializeField]
	private Text deathInfoText2;
	[SerializeField]
	private Text deathInfoText3;
	[SerializeField]
	private Text deathBtnText1;
	[SerializeField]
	private Text deathBtnText2;
	[SerializeField]
	private Text deathBtnText3;
	[SerializeField]
	private Text bannedMsgText;
	[SerializeField]
	private Text buyResourcesText;

	/// <summary>
	/// Camera mode from 0 to 3, where each value sets a different combination of
	/// CharacterProperties view flags.
	/// </summary>
	private int cameraState;

	private void Awake()
	{
		if (PlayerPrefs.HasKey("Camera"))
		{
			// Stores one less than the saved mode because CameraSwitch increments before applying.
			// A saved 2 becomes 1 and is applied as 2, a saved 3 restores 3, and a saved 0 goes
			// through -1 back to 0.
			cameraState = PlayerPrefs.GetInt("Camera") - 1;
			CameraSwitch();
		}

		componentsText.text = Localization.GetText("COMPONENTS");
		toolsText.text = Localization.GetText("TOOLS");
		buildsText.text = Localization.GetText("UPGRADE");
		equipText.text = Localization.GetText("EQUIP");
		// The resource labels get their amounts appended as fixed text.
		leavesText.text = Localization.GetText("Leaves") + " + 15";
		ropeText.text = Localization.GetText("Rope") + " + 5";
		woodText.text = Localization.GetText("Wood") + " + 10";
		logText.text = Localization.GetText("Log") + " + 10";
		scrapText.text = Localization.GetText("Scrap") + " + 10";
		seedText.text = Localization.GetText("Seed") + " + 1";
		buyResourcesText.text = Localization.GetText("BuyResources");
	}

	private void Start()
	{
		controllerView = GameObject.FindGameObjectWithTag("ControllerView");

		// Only the master client sees the admin button, and ShowAdminPanel checks this again
		// itself.
		if (PhotonNetwork.isMasterClient)
		{
			adminPanelBtn.SetActive(true);
		}
		else
		{
			adminPanelBtn.SetActive(false);
		}

		// Any positive saved value turns auto-hook on. A missing key reads as 0 and leaves it off.
		if (PlayerPrefs.GetInt("AutoHook") > 0)
		{
			Float.autoHook = true;
		}
		else
		{
			Float.autoHook = false;
		}
	}

	/// <summary>
	/// Passing true hides every object in hidedUi plus the controller view, and false shows them
	/// again.
	/// </summary>
	public void HideUI(bool b)
	{
		for (int i = 0; i < hidedUi.Length; i++)
		{
			hidedUi[i].SetActive(!b);
		}

		controllerView.SetActive(!b);
	}

	public void CameraSwitch()
	{
		cameraState++;

		// Wraps after 3, giving the order 0, 1, 2, 3, 0. From 3 the next call reaches 4 and resets
		// to 0, which takes the default branch.
		if (cameraState > 3)
		{
			cameraState = 0;
		}

		switch (cameraState)
		{
			case 1:

				characterProperties.freezView = true;
				characterProperties.isAiming = true;
				characterProperties.firstPersonView = false;
				break;

			case 2:

				characterProperties.freezView = true;
				characterProperties.isAiming = false;
				characterProperties.firstPersonView = true;
				break;

			case 3:

				characterProperties.freezView = false;
				characterProperties.isAiming = false;
				characterProperties.firstPersonView = false;
				break;

			// Mode 0, and any value not listed above, freezes the view with aiming and first
			// person off.
			default:

				characterProperties.freezView = true;
				characterProperties.isAiming = false;
				characterProperties.firstPersonView = false;
				break;
		}

		// Saving after every switch lets Awake restore the mode next session.
		PlayerPrefs.SetInt("Camera", cameraState);
	}

	public void ShowAdminPanel()
	{
		// Non-master callers get nothing. The list shows only other players, never the local one.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		// Old rows are destroyed first so that opening the panel again doesn't duplicate entries.
		ClearPlayersList();
		foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
		{
			GameObject playerGO = Instantiate(playerListItemPrefab);
			playerGO.transform.SetParent(playerListContainer);
			playerGO.transform.localScale = Vector3.one;

			// The row prefab must hold the name text at child 1, the build and destroy toggles at
			// children 2 and 3, and the kick button at child 4.
			playerGO.transform.GetChild(1).GetComponent<Text>().text = player.NickName;

			Image canBuild = playerGO.transform.GetChild(2).GetComponent<Image>();
			Image canDestroy = playerGO.transform.GetChild(3).GetComponent<Image>();

			EventTrigger.Entry buildEntry = new EventTrigger.Entry();
			buildEntry.eventID = EventTriggerType.PointerClick;
			// Each closure captures this iteration's player and images, so a click acts on the row
			// it belongs to.
			buildEntry.callback.AddListener((eventData) => { this.SetPlayerProperty(player, "CanBuild", canBuild); });
			playerGO.transform.GetChild(2).GetComponent<EventTrigger>().triggers.Add(buildEntry);

			EventTrigger.Entry destroyEntry = new EventTrigger.Entry();
			destroyEntry.eventID = EventTriggerType.PointerClick;
			destroyEntry.callback.AddListener((eventData) => { this.SetPlayerProperty(player, "CanDestroy", canDestroy); });
			playerGO.transform.GetChild(3).GetComponent<EventTrigger>().triggers.Add(destroyEntry);

			EventTrigger.Entry removeEntry = new EventTrigger.Entry();
			removeEntry.eventID = EventTriggerType.PointerClick;
			// Kicking closes that player's connection and removes the row at once.
			removeEntry.callback.AddListener((eventData) => { PhotonNetwork.CloseConnection(player); Destroy(playerGO); });
			playerGO.transform.GetChild(4).GetComponent<EventTrigger>().triggers.Add(removeEntry);

			playersList.Add(playerGO);

			// Reads CanBuild and CanDestroy as booleans, so every other player must already carry
			// both properties.
			if ((bool)player.CustomProperties["CanBuild"])
			{
				canBuild.color = Color.green;
			}
			else
			{
				canBuild.color = Color.red;
			}

			if ((bool)player.CustomProperties["CanDestroy"])
			{
				canDestroy.color = Color.green;
			}
			else
			{
				canDestroy.color = Color.red;
			}
		}
	}

	public void DeathDialog(bool show)
	{
		// Texts are refreshed and the other panels closed only when showing. Hiding just reverses
		// the four toggles below.
		if (show)
		{
			deathHeaderText.text = Localization.GetText("DEATHDIALOG");
			deathBtnText1.text = Localization.GetText("RESUMO");
			deathBtnText2.text = Localization.GetText("RESUMO");
			deathBtnText3.text = Localization.GetText("RESUMO");

			deathLabelText1.text = Localization.GetText("DL1");
			deathLabelText2.text = Localization.GetText("DL2");
			deathLabelText3.text = Localization.GetText("DL3");

			deathInfoText1.text = Localization.GetText("DI1");
			deathInfoText2.text = Localization.GetText("DI2");
			deathInfoText3.text = Localization.GetText("DI3");

			settingPanel.SetActive(false);
			inventoryPanel.SetActive(false);
			equipmentPanel.SetActive(false);
			equipmentCamera.SetActive(false);
			craftingPanel.SetActive(false);
			rewardPanel.SetActive(false);
			chatPanel.SetActive(false);
		}

		deathPanel.SetActive(show);
		blurEffect.enabled = show;
		buttonPanel.SetActive(!show);
		usingPanel.SetActive(!show);
	}

	private void ClearPlayersList()
	{
		// Destroy takes effect later in the frame, but clearing the list now lets the caller
		// refill it straight away.
		for (int i = 0; i < playersList.Count; i++)
		{
			Destroy(playersList[i]);
		}

		playersList.Clear();
	}

	private void SetPlayerProperty(PhotonPlayer _pl, string _propName, Image _btnImage)
	{
		// Only the toggled key is sent, so the player's other custom properties are left as they
		// are.
		ExitGames.Client.Photon.Hashtable hashTable = new ExitGames.Client.Photon.Hashtable();
		if (!(bool)_pl.CustomProperties[_propName])
		{
			hashTable[_propName] = true;
			// The button color follows the value just flipped, without waiting for the property
			// update to come back.
			_btnImage.color = Color.green;
		}
		else
		{
			hashTable[_propName] = false;
			_btnImage.color = Color.red;
		}

		_pl.SetCustomProperties(hashTable);
	}

	public void ShowInventory()
	{
		// Opening happens at once. Closing plays inventory_off and hides the equipment view and
		// tooltip, then keeps the blur and panel for half a second so the animation can finish.
		if (!inventoryPanel.activeSelf)
		{
			blurEffect.enabled = true;
			settingPanel.SetActive(false);
			inventoryPanel.SetActive(true);
			equipmentPanel.SetActive(true);
			inventoryShowAnimation.Play("inventory_on");
			equipmentCamera.SetActive(true);
			controllerView.SetActive(false);
			buttonPanel.SetActive(false);
		}
		else
		{
			inventoryShowAnimation.Play("inventory_off");
			equipmentCamera.SetActive(false);
			equipmentPanel.SetActive(false);
			inventory.HideTooltip(null);

			Wait(.5f, () =>
			{
				blurEffect.enabled = false;
				inventoryPanel.SetActive(false);
				controllerView.SetActive(true);
				buttonPanel.SetActive(true);
			});
		}
	}

	public void ShowCrafting()
	{
		// Follows the same pattern as ShowInventory, and also hides the using panel while crafting
		// is open.
		if (!craftingPanel.activeSelf)
		{
			blurEffect.enabled = true;
			settingPanel.SetActive(false);
			craftingPanel.SetActive(true);
			controllerView.SetActive(false);
			buttonPanel.SetActive(false);
			usingPanel.SetActive(false);
			craftingAnimator.Play("crafts_on");
		}
		else
		{
			craftingAnimator.Play("crafts_off");
			inventory.HideTooltip(null);
			Wait(.5f, () =>
			{
				blurEffect.enabled = false;
				usingPanel.SetActive(true);
				craftingPanel.SetActive(false);
				controllerView.SetActive(true);
				buttonPanel.SetActive(true);
			});
		}
	}

	public void ShowRewarding()
	{
		// The reward and chat panels open and close instantly, with no animation delay.
		if (!rewardPanel.activeSelf)
		{
			blurEffect.enabled = true;
			settingPanel.SetActive(false);
			rewardPanel.SetActive(true);
			controllerView.SetActive(false);
			buttonPanel.SetActive(false);
		}
		else
		{
			blurEffect.enabled = false;
			rewardPanel.SetActive(false);
			controllerView.SetActive(true);
			buttonPanel.SetActive(true);
		}
	}

	public void ShowChat()
	{
		if (!chatPanel.activeSelf)
		{
			blurEffect.enabled = true;
			settingPanel.SetActive(false);
			chatPanel.SetActive(true);
			controllerView.SetActive(false);
			buttonPanel.SetActive(false);
			usingPanel.SetActive(false);
		}
		else
		{
			blurEffect.enabled = false;
			chatPanel.SetActive(false);
			controllerView.SetActive(true);
			buttonPanel.SetActive(true);
			usingPanel.SetActive(true);
		}
	}

	public void ShowSettings()
	{
		// Flips only the settings panel. The blur and controls are left untouched.
		settingPanel.SetActive(!settingPanel.activeSelf);
	}

	public void HookSwitch()
	{
		// Flips the saved flag and the static Float.autoHook together and posts a localized notice
		// to MessageArray.
		if (PlayerPrefs.GetInt("AutoHook") > 0)
		{
			PlayerPrefs.SetInt("AutoHook", 0);
			Float.autoHook = false;
			MessageArray.message.Add("\n\n\n\n\n\n\n" + Localization.GetText("HOOKFALSE"));
		}
		else
		{
			PlayerPrefs.SetInt("AutoHook", 1);
			Float.autoHook = true;
			MessageArray.message.Add("\n\n\n\n\n\n\n" + Localization.GetText("HOOKTRUE"));
		}
	}

	/// <summary>
	/// Shows or hides no panel itself, only the shared blur and the controls around it.
	/// </summary>
	public void ShowAdminMenu(bool state)
	{
		if (state)
		{
			usingPanel.SetActive(false);
			blurEffect.enabled = true;
			controllerView.SetActive(false);
			buttonPanel.SetActive(false);
		}
		else
		{
			blurEffect.enabled = false;
			usingPanel.SetActive(true);
			controllerView.SetActive(true);
			buttonPanel.SetActive(true);
		}
	}

	#region Utils region

	/// <summary>
	/// Runs the action after the delay on a coroutine owned by this component, so it won't fire if
	/// the GameObject is deactivated or destroyed first.
	/// </summary>
	private void Wait(float seconds, System.Action action)
	{
		StartCoroutine(_wait(seconds, action));
	}

	private IEnumerator _wait(float time, System.Action callback)
	{
		yield return new WaitForSeconds(time);
		callback();
	}
	#endregion

	/// <summary>
	/// The blur is the inverse of the controls: hiding them turns the blur on.
	/// </summary>
	public void ShowController(bool show)
	{
		controllerView.SetActive(show);
		blurEffect.enabled = !show;
		buttonPanel.SetActive(show);
	}

	public void CheckList()
	{
		bannedMsgText.text = Localization.GetText("Checking");
		// CheckInfoClose is called by name, so renaming it stops the message from clearing after
		// 20 seconds.
		Invoke("CheckInfoClose", 20f);
	}

	private void CheckInfoClose()
	{
		bannedMsgText.text = string.Empty;
	}
}
