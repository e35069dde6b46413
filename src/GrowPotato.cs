/*
 * Grows a potato object over time and keeps its state in sync across Photon clients. The running
 * flag and progress live in a sibling CraftedItem, so ImWorking and WorkProgress only forward to
 * it. Growth starts or stops through the buffered Switch RPC, which runs as a coroutine on every
 * client. The master client restarts it in Start when the stored flag is already set.
 * OnPhotonSerializeView also streams the flag and progress.
 */
using UnityEngine;
using Photon;
using System.Collections;
using System.Collections.Generic;

public class GrowPotato : PunBehaviour, IPunObservable {
    private CraftedItem craftedItem;
    [SerializeField]
    private Transform potatoObj;

    /// <summary>
    /// new hides the inherited Component.collider member; Awake fills it with the object's
    /// BoxCollider.
    /// </summary>
    new Collider collider;

    public bool ImWorking {
        set { craftedItem.SomeBoolValue = value; }
        get { return craftedItem.SomeBoolValue; }
    }
    public float WorkProgress
    {
        set { craftedItem.SomeFloatValue = value; }
        get { return craftedItem.SomeFloatValue; }
    }

    void Awake()
    {
        craftedItem = GetComponent<CraftedItem>();
        collider = GetComponent<BoxCollider>();
    }

    void Start()
    {
        // The master client resumes growth from the stored progress; AllBuffered also replays the
        // call to players who join later.
        if (ImWorking && PhotonNetwork.isMasterClient)
        photonView.RPC("Switch", PhotonTargets.AllBuffered, craftedItem.SomeBoolValue, craftedItem.SomeFloatValue);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(craftedItem.SomeBoolValue);
            stream.SendNext(craftedItem.SomeFloatValue);
        }
        else {
            craftedItem.SomeBoolValue = (bool)stream.ReceiveNext();
            craftedItem.SomeFloatValue = (float)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// A true request while idle starts growth from zero. Any call while already working, true or
    /// false, sends a stop. A false call while idle does nothing.
    /// </summary>
    public void SwitchState(bool switcher) {
        if (switcher && !ImWorking)
            photonView.RPC("Switch", PhotonTargets.AllBuffered, switcher, 0.0f);
        else if (ImWorking)
            photonView.RPC("Switch", PhotonTargets.AllBuffered, false, 0.0f);
    }

    [PunRPC]
    IEnumerator Switch(bool switcher, float progress) {
        if (craftedItem.SomeBoolValue != switcher)
            craftedItem.SomeBoolValue = switcher;
        if (switcher) {
            while (progress <= 1) {
                progress += 0.005f;
                potatoObj.localScale = Vector3.one * progress;
                craftedItem.SomeFloatValue = progress;
                yield return new WaitForSeconds(10);
            }
            potatoObj.localScale = Vector3.one;
            collider.enabled = false;
        }
        else {
            StopAllCoroutines();
            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.RemoveRPCs(photonView);
            WorkProgress = 0.0f;
            potatoObj.localScale = Vector3.zero;
            collider.enabled = false;
        }
        collider.enabled = true;
    }
}
