/*
 * Runs a timed fill on a crafted trap. The working flag and progress live on the sibling
 * CraftedItem and are shared through ImWorking and WorkProgress. On Start, each client runs its
 * own fill coroutine, either resuming the stored progress or starting from zero, and shows the
 * fish when the fill ends. SwitchState sends Off and then Switch to all clients, and the stream
 * keeps the flag and progress in step.
 */
using System.Collections;
using UnityEngine;

public class FishTrap : Photon.PunBehaviour, IPunObservable
{
    [SerializeField] private GameObject fishObject;
    private CraftedItem craftedItem;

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

    void Awake()
    {
        craftedItem = GetComponent<CraftedItem>();
        // The fish stays hidden until a fill coroutine completes.
        fishObject.SetActive(false);
    }

    /// <summary>
    /// Every client that starts this runs its own fill coroutine.
    /// </summary>
    void Start()
    {
        if (ImWorking)
        {
            StartCoroutine(Switch(craftedItem.SomeBoolValue, craftedItem.SomeFloatValue));
        }
        else
        {
            StartCoroutine(Switch(true, 0.0f));
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The reading branch takes the values in this same order, bool then float.
            stream.SendNext(craftedItem.SomeBoolValue);
            stream.SendNext(craftedItem.SomeFloatValue);
        }
        else
        {
            craftedItem.SomeBoolValue = (bool)stream.ReceiveNext();
            craftedItem.SomeFloatValue = (float)stream.ReceiveNext();
        }
    }

    public void SwitchState(bool switcher)
    {
        if (ImWorking)
        {
            // Off calls StopAllCoroutines, so it must arrive before Switch or it would cancel the
            // new fill.
            photonView.RPC("Off", PhotonTargets.All, switcher);
            photonView.RPC("Switch", PhotonTargets.All, true, 0.0f);
        }
    }

    [PunRPC]
    void Off(bool switcher)
    {
        StopAllCoroutines();
        ImWorking = switcher;
        WorkProgress = 0.0f;
        fishObject.SetActive(false);
    }

    [PunRPC]
    IEnumerator Switch(bool switcher, float progress)
    {
        if (craftedItem.SomeBoolValue != switcher)
        {
            craftedItem.SomeBoolValue = switcher;
        }

        while (progress <= 1.0f)
        {
            // Each pass adds 0.1 and then waits 25 seconds, so a fill that starts at 0 runs about
            // ten or eleven passes, roughly four to five minutes.
            progress += 0.1f;
            craftedItem.SomeFloatValue = progress;
            yield return new WaitForSeconds(25.0f);
        }

        fishObject.SetActive(true);
    }
}
