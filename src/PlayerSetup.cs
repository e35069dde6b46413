/*
 * Configures a spawned player object by ownership in Awake. Remote copies disable the listed
 * components and objects, switch off the trigger and show the owner's nickname. The owner's copy
 * is tagged "Player", has the chosen skin's objects moved to layer 8 and stops NickToFace on its
 * nickname.
 */
using UnityEngine;

public class PlayerSetup : MonoBehaviour {
    [SerializeField]
    private Behaviour[] localComponents;
    [SerializeField]
    private GameObject[] localObjects;
    [Header("Set 'Player' layer for local player")]
    [SerializeField]
    private GameObject[] character1;
    [SerializeField]
    private GameObject[] character2;
    [SerializeField]
    private TextMesh nickname;

    [SerializeField]
    private Collider trigger;

    private PhotonView photonView;

    private void Awake() {
        photonView = GetComponent<PhotonView>();

        if (photonView != null && !photonView.isMine) {
            ChangeComponents(false);
            ChangeObjects(false);
            trigger.enabled = false;
            nickname.text = photonView.owner.NickName;
        }
        else if (photonView.isMine) {
            transform.tag = "Player";
            // Skin 1 selects character1 and any other skin selects character2, the same split
            // PlayerController.Init uses.
            if ((int)PhotonNetwork.player.CustomProperties["Skin"] == 1) {
                ChangeLayers(character1, 8);
            }

            else {
                ChangeLayers(character2, 8);
            }

            nickname.transform.GetComponent<NickToFace>().enabled = false;
        }
    }

    /// <summary>
    /// Sets the layer on each object, its direct children and each child's first child only; deeper
    /// descendants keep their layers.
    /// </summary>
    private void ChangeLayers(GameObject[] go, int layer) {
        for (int i = 0; i < go.Length; i++) {
            go[i].layer = layer;
            foreach (Transform j in go[i].transform) {
                j.gameObject.layer = layer;
                if (j.childCount > 0) {
                    j.GetChild(0).gameObject.layer = layer;
                }
            }
        }
    }

    private void ChangeComponents(bool _state) {
        for (int i = 0; i < localComponents.Length; i++) {
            localComponents[i].enabled = _state;
        }
    }

    private void ChangeObjects(bool _state) {
        for (int i = 0; i < localObjects.Length; i++) {
            localObjects[i].SetActive(_state);
        }
    }
}
