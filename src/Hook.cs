/*
 * Charges, throws and reels back a hook, driven by a UI button and synced over Photon. HookHandler
 * sets Hooking while the button is held. While the selected hook sits at this object, FixedUpdate
 * grows hookPower, and on release it detaches the hook and launches it with that force. cantHook
 * then marks the hook as out: the line renderer draws to it, and Float.hookSpeed is set to 7 while
 * the button is held. ResetHook puts the hook back at its saved local pose. HookID must be set
 * first, because FixedUpdate does nothing until a rigidbody is cached.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class Hook : PunBehaviour, IPunObservable {
    private bool hooking;
    private Vector3 originalPos;
    private Vector3 originalRot;
    private float hookPower;
    private bool cantHook;
    private int hookID;


    [SerializeField]
    private PlayerController playerController;
	[SerializeField]
	private Transform tCamera;
    [SerializeField]
    private GameObject hookButton;
    [SerializeField]
    private Image powerImage;
    [SerializeField]
    private GameObject[] hook;


    private LineRenderer linerenderer;
    private HookHandler hookHandler;

    private Collider currentCollider;
    private Rigidbody currentRigidbody;

    public bool Hooking {
        get { return hooking; }
        set { hooking = value; }
    }

    /// <summary>
    /// Caches the chosen hook's Collider and Rigidbody; until this is set, currentRigidbody stays
    /// null and FixedUpdate returns early.
    /// </summary>
    public int HookID {
        set {
            hookID = value;
            currentCollider = hook[hookID].GetComponent<Collider>();
            currentRigidbody = hook[hookID].GetComponent<Rigidbody>();
        }
    }


    void Awake() {
        cantHook = false;
        linerenderer = GetComponent<LineRenderer>();
        hookHandler = hookButton.GetComponent<HookHandler>();
        hookHandler.HookComponent = this;
    }

    void FixedUpdate()
    {
        if (currentRigidbody == null) return;

        // The 0.1 distance test limits charging and launching to times when the hook is at its
        // rest position on this object.
        if (Vector3.Distance(hook[hookID].transform.position,transform.position) < 0.1f)
        {
            if (hooking && !cantHook)
            {
                // The animation starts once, at zero power. Power then grows 7 per second until it
                // passes 10, about 1.4 seconds, and the fill image shows power divided by 10.
                if (hookPower == 0) playerController.AnimatorPlay(5.0f, true);
                if (hookPower < 10) hookPower += Time.deltaTime * 7f;
                powerImage.fillAmount = hookPower / 10f;
            }
            else
            {
                if (hookPower > 0 && !cantHook)
                {
                    // A short tap still throws with power 2. The local pose is saved before
                    // unparenting so ResetHook can put the hook back.
                    if (hookPower < 2) hookPower = 2.0f;
                    playerController.AnimatorPlay(11.0f);
                    originalPos = hook[hookID].transform.localPosition;
                    originalRot = hook[hookID].transform.localEulerAngles;
                    hook[hookID].transform.SetParent(null);
                    hook[hookID].transform.localRotation = Quaternion.Euler(new Vector3(80,0,0));
                    currentRigidbody.isKinematic = false;
                    currentRigidbody.AddForce((tCamera.forward + tCamera.up) * hookPower, ForceMode.Impulse);
                    cantHook = true;
                }
                else ResetHook();
                powerImage.fillAmount = 0;
                hookPower = 0;
            }
        }
        if(cantHook){
        	if(hooking)Float.hookSpeed = 7;

            if (!linerenderer.enabled) {
                linerenderer.enabled = true;
            }
            if (!hookButton.activeSelf)
            {
                ResetHook();
            }
        }
        else if (cantHook && !hooking)
        {
            ResetHook();
        }
        // Disabling the HookHandler component while the hook is out also calls ResetHook, as does
        // the hook button becoming inactive above.
        if (!hookHandler.enabled && cantHook)
        {
            ResetHook();
        }

        if (linerenderer.enabled)
        {
            linerenderer.SetPosition(0, hook[hookID].transform.position);
            linerenderer.SetPosition(1, transform.position);
        }
    }

    void ResetHook() {
        if (cantHook) {
            hooking = false;
            Float.hookSpeed = 0;
            linerenderer.enabled = false;
            cantHook = false;
            playerController.AnimatorPlay(0.0f, false);
            currentCollider.isTrigger = true;
            currentRigidbody.isKinematic = true;
            hook[hookID].transform.SetParent(transform);
            hook[hookID].transform.localPosition = originalPos;
            hook[hookID].transform.localRotation = Quaternion.Euler(originalRot);
        }
        
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(hook[hookID].activeSelf);
            stream.SendNext(linerenderer.enabled);
            // The two physics flags are written only when a collider is cached, and the reader
            // checks its own collider. Both sides must match on this or the later values are read
            // out of order.
            if (currentCollider) {
                stream.SendNext(currentRigidbody.isKinematic);
                stream.SendNext(currentCollider.isTrigger);
            }
            stream.SendNext(hook[hookID].transform.parent == null);
        }
        else {
            hook[hookID].SetActive((bool)stream.ReceiveNext());
            linerenderer.enabled = (bool)stream.ReceiveNext();
            if (currentCollider) {
                currentRigidbody.isKinematic = (bool)stream.ReceiveNext();
                currentCollider.isTrigger = (bool)stream.ReceiveNext();
            }
            if ((bool)stream.ReceiveNext()) {
                hook[hookID].transform.SetParent(null);
            }
            else {
                hook[hookID].transform.SetParent(transform);
            }
        }
    }
}
