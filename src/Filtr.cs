/*
 * Runs a networked, timed process on a crafted object. SwitchState sends buffered RPCs, Switch
 * advances progress in a coroutine and shows the fire and bob objects, and Off stops the process
 * and resets it. The working flag and progress live on the sibling CraftedItem, so the properties,
 * the RPCs and OnPhotonSerializeView all read and write the same two values. Start lets the master
 * client resume a process that is already marked as working.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Filtr : Photon.PunBehaviour, IPunObservable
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

    [SerializeField] private GameObject fireObject;
    [SerializeField] private GameObject bobObject;

    private Collider collider;
    private CraftedItem craftedItem;

    #region Public Methods

    /// <summary>
    /// A turn-on request while idle starts Switch at zero progress. Any call while already working
    /// sends Off carrying the given flag. A turn-off request while idle sends nothing.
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
    /// RPC (Call) method.
    /// </summary>
    /// <param name="switcher"> Switch State </param>
    [PunRPC]
    void Off(bool switcher)
    {
        collider.enabled = false;
        // Stops a running Switch coroutine so progress no longer advances. Only the master client
        // clears this view's buffered RPCs, so clients that join later do not replay the earlier
        // Switch.
        StopAllCoroutines();
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.RemoveRPCs(photonView);
        ImWorking = switcher;
        WorkProgress = 0f;
        collider.enabled = true;
        fireObject.SetActive(false);
        bobObject.SetActive(false);
    }

    /// <summary>
    /// RPC (Call) method.
    /// </summary>
    /// <param name="switcher"> Switch State </param>
    /// <param name="progress"> Progress </param>
    [PunRPC]
    IEnumerator Switch(bool switcher, float progress)
    {
        if (craftedItem.SomeBoolValue != switcher)
            craftedItem.SomeBoolValue = switcher;

        if (switcher)
        {
            fireObject.SetActive(switcher);
            bobObject.SetActive(switcher);
        }

        // Starting from 0, the loop adds 0.1 and then waits 5 seconds, about ten times, until
        // float rounding pushes progress past 1. After the loop, fire is hidden, but bob and the
        // working flag stay on.
        while (progress <= 1f)
        {
            progress += 0.1f;
            craftedItem.SomeFloatValue = progress;
            yield return new WaitForSeconds(5);
        }

        collider.enabled = false;
        fireObject.SetActive(false);
        collider.enabled = true;
    }

    #endregion

    #region Lifecycle

    private void Awake()
    {
        craftedItem = GetComponent<CraftedItem>();
        collider = GetComponent<BoxCollider>();
        
        fireObject.SetActive(false);
        bobObject.SetActive(false);
    }

    // Use this for initialization
    void Start ()
    {
        // When the object starts already marked as working, the master re-sends Switch with the
        // stored flag and progress, so every client resumes the coroutine from that point.
        if (ImWorking && PhotonNetwork.isMasterClient)
            photonView.RPC("Switch", PhotonTargets.AllBuffered, craftedItem.SomeBoolValue, craftedItem.SomeFloatValue);
    }

    #endregion

    #region Photon.PunBehaviour

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Values must be read in the same order they are sent: the flag first, then the progress.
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
