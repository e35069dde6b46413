/*
 * Grows a palm over time, tracks its hit points and handles cutting it down, all synchronized over
 * Photon. The flag, progress and hit points are stored in a sibling CraftedItem and exposed
 * through forwarding properties. The buffered Switch RPC resets hit points to 100 and scales
 * palmObj up step by step, and tags it Palm once fully grown. Setting TreeHp to zero or below
 * fires the buffered CutTree RPC. CutTree stops growth, clears buffered RPCs on the master and
 * spawns a networked Palm item under palmPosition.
 */
using UnityEngine;
using Photon;
using System.Collections;
using System.Collections.Generic;


public class Growing : PunBehaviour, IPunObservable {
    private CraftedItem craftedItem;

    [SerializeField]
    private Transform palmPosition;
    [SerializeField]
    private Transform palmObj;
 
    public bool IsGrowing {
        set { craftedItem.SomeBoolValue = value; }
        get { return craftedItem.SomeBoolValue; }
    }
    public float WorkProgress
    {
        set { craftedItem.SomeFloatValue = value; }
        get { return craftedItem.SomeFloatValue; }
    }

    /// <summary>
    /// Every assignment goes through this setter, including Switch's reset to 100 on each client.
    /// Any client that sets 0 or less sends CutTree itself.
    /// </summary>
    public int TreeHp
    {
        set {
            craftedItem.SomeIntValue = value;
            if (craftedItem.SomeIntValue <= 0)
                photonView.RPC("CutTree", PhotonTargets.AllBuffered, false);
            
        }
        get { return craftedItem.SomeIntValue; }
    }

    void Awake()
    {
        craftedItem = GetComponent<CraftedItem>();
    }

    void Start()
    {
        // The master client resumes growth from the stored progress after load or spawn.
        if (IsGrowing && PhotonNetwork.isMasterClient)
            photonView.RPC("Switch", PhotonTargets.AllBuffered, craftedItem.SomeBoolValue, craftedItem.SomeFloatValue);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(craftedItem.SomeBoolValue);
            stream.SendNext(craftedItem.SomeFloatValue);
            stream.SendNext(craftedItem.SomeIntValue);
        }
        else {
            craftedItem.SomeBoolValue = (bool)stream.ReceiveNext();
            craftedItem.SomeFloatValue = (float)stream.ReceiveNext();
            craftedItem.SomeIntValue = (int)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Only starts growth; a false value, or a call while already growing, does nothing.
    /// </summary>
    public void SwitchState(bool switcher) {
        if (switcher && !IsGrowing)
            photonView.RPC("Switch", PhotonTargets.AllBuffered, switcher, 0.0f);
    }

    [PunRPC]
    void CutTree(bool switcher){
        StopAllCoroutines();
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.RemoveRPCs(photonView);
        IsGrowing = switcher;
        WorkProgress = 0.0f;
        // The childCount check keeps a second Palm from being spawned when one already sits under
        // palmPosition. Only the master instantiates, so other clients don't each create one.
        if(PhotonNetwork.isMasterClient && palmPosition.childCount == 0){
            GameObject go = PhotonNetwork.Instantiate("Prefabs/Items/Palm", palmPosition.position, Quaternion.identity, 0);
            go.transform.SetParent(palmPosition);
            go.transform.localPosition = Vector3.zero;
        }
        palmObj.localScale = Vector3.zero;
        palmObj.tag = "Untagged";
    }


    [PunRPC]
    IEnumerator Switch(bool switcher, float progress) {
        TreeHp = 100;
        if (craftedItem.SomeBoolValue != switcher)
            craftedItem.SomeBoolValue = switcher;
        if (switcher) {
            while (progress <= 1) {
                progress += 0.005f;
                palmObj.localScale = Vector3.one * progress;
                craftedItem.SomeFloatValue = progress;
                yield return new WaitForSeconds(25);
            }
            palmObj.localScale = Vector3.one;
            // The tag is set only once fully grown; CutTree takes it off.
            palmObj.tag = "Palm";

        }
        else {
            WorkProgress = 0.0f;
            palmObj.localScale = Vector3.zero;
        }
    }
}
