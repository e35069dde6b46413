/*
 * Drives a networked player avatar. On the owning client, Update reads the touch joystick,
 * touchpad and jump input each frame, picks a speed, sets animator parameters and hands velocity,
 * turning and jumps to PlayerMotor. Bed, float and tool changes go out as buffered Photon RPCs, so
 * every client, late joiners included, toggles the same objects. Health, the removing flag, the
 * bed flag and the skin ID are streamed through OnPhotonSerializeView. The skin ID picks the man
 * or woman model, whose Animator is then shared with the camera and animator-sync components, and
 * also picks which set of tool objects an RPC shows. Collision handlers run only on the owner and
 * set grounded, swimming, bed target, defence damage and climbing state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute keeps PlayerMotor on the object; Awake fetches it, and Update, the RPCs and the
/// collision handlers call it without checking for null.
/// </summary>
[RequireComponent(typeof(PlayerMotor))]
public class PlayerController : Photon.PunBehaviour, IPunObservable
{
    [SerializeField]
    private CharacterProperties characterProperties;
    [SerializeField]
    private PlayerStats playerStats;
    /// <summary>
    /// OnCollisionEnter tests the collided object's layer against this mask to decide whether the
    /// player has landed.
    /// </summary>
    [SerializeField]
    private LayerMask groundLayers;
    [SerializeField]
    private GameObject manObject;
    [SerializeField]
    private GameObject womanObject;
    [SerializeField]
    private Transform headMan;
    [SerializeField]
    private Transform headWoman;


    /// <summary>
    /// Only Init assigns this, to the active model's Animator; Update returns early while it is
    /// still null.
    /// </summary>
    private Animator animator;
    private PlayerMotor motor;
    private PlayerAnimator animatorSynch;
    private CameraHandler cameraHandler;

    private float speed;

    /// <summary>
    /// skinID is the wanted skin, read from the owner's player properties or from the stream, and
    /// currentID is the skin Init last applied. OnPhotonSerializeView compares the two so the model
    /// is rebuilt only when the skin changes. A value of 1 selects the man model; any other value
    /// selects the woman model.
    /// </summary>
    private int skinID;
    private int currentID;

    /// <summary>
    /// Set when entering a Water collider. Cleared when leaving it, or when climbing onto a
    /// Foundation. While true, Update moves at 70% speed.
    /// </summary>
    private bool swimming;

    /// <summary>
    /// Forwards to PlayerStats, so every assignment goes through its clamping, defence scaling and
    /// UI update.
    /// </summary>
    public float Health {
        get { return playerStats.Health; }
        set { playerStats.Health = value; }
    }

    public bool Swimm {
        get { return swimming; }
    }

    public bool Ground {
        get { return characterProperties.isGround; }
    }

    //BedCheck

    public static GameObject localPlayerIntance;

    /// <summary>
    /// The last Hammock-tagged collider touched. PlayerSleep sends its PhotonView ID. Nothing here
    /// clears it after the player walks away.
    /// </summary>
    private Transform tBed;

    private bool inBed;
    /// <summary>
    /// The setter sends the bed RPC only when the value actually changes. RpcGoBed then assigns
    /// inBed again on every client.
    /// </summary>
    public bool InBed {
        get { return inBed; }
        set {
            if (inBed != value) {
                PlayerSleep(value);
            }
            inBed = value;
        }
    }

    /// <summary>
    /// Each tool exists twice, once under each model. RpcChangeTool picks the _M or _W copy from
    /// the skin argument.
    /// </summary>
    [Header("Man Tools:")]
    [SerializeField] private GameObject hammer1_M;
    [SerializeField] private GameObject hammer2_M;
    [SerializeField] private GameObject hammer3_M;
    [SerializeField] private GameObject axe1_M;
    [SerializeField] private GameObject axe2_M;
    [SerializeField] private GameObject axe3_M;
    [SerializeField] private GameObject torch1_M;
    [SerializeField] private GameObject torch2_M;
    [SerializeField] private GameObject torch3_M;
    [SerializeField] private GameObject spear1_M;
    [SerializeField] private GameObject spear2_M;
    [SerializeField] private GameObject spear3_M;
    [SerializeField] private GameObject spear4_M;
    [SerializeField] private GameObject rog_M;
    [SerializeField] private GameObject crowbar_M;
    [SerializeField] private GameObject hook1_M;
    [SerializeField] private GameObject hook2_M;
    [SerializeField] private GameObject hook3_M;
    [SerializeField] private GameObject hook4_M;
    [SerializeField] private GameObject hook5_M;
    [SerializeField] private GameObject hook6_M;
    [SerializeField] private GameObject pistol_M;
    /// <summary>
    /// RpcFloatChange always switches the float and its child together.
    /// </summary>
    [SerializeField] private GameObject float_M;
    [SerializeField] private GameObject floatChild_M;

    [Header("Woman Tools:")]
    [SerializeField] private GameObject hammer1_W;
    [SerializeField] private GameObject hammer2_W;
    [SerializeField] private GameObject hammer3_W;
    [SerializeField] private GameObject axe1_W;
    [SerializeField] private GameObject axe2_W;
    [SerializeField] private GameObject axe3_W;
    [SerializeField] private GameObject torch1_W;
    [SerializeField] private GameObject torch2_W;
    [SerializeField] private GameObject torch3_W;
    [SerializeField] private GameObject spear1_W;
    [SerializeField] private GameObject spear2_W;
    [SerializeField] private GameObject spear3_W;
    [SerializeField] private GameObject spear4_W;
    [SerializeField] private GameObject rog_W;
    [SerializeField] private GameObject crowbar_W;
    [SerializeField] private GameObject hook1_W;
    [SerializeField] private GameObject hook2_W;
    [SerializeField] private GameObject hook3_W;
    [SerializeField] private GameObject hook4_W;
    [SerializeField] private GameObject hook5_W;
    [SerializeField] private GameObject hook6_W;
    [SerializeField] private GameObject pistol_W;
    [SerializeField] private GameObject float_W;
    [SerializeField] private GameObject floatChild_W;

    /// <summary>
    /// The earliest Time.time at which another jump is accepted; each jump sets it 1.8 seconds
    /// ahead.
    /// </summary>
    private float nextJumpTime;

    /// <summary>
    /// The camera handler is taken from child index 1, so the prefab's child order matters. Only
    /// the first owned instance is stored in localPlayerIntance.
    /// </summary>
    private void Awake() {
        motor = GetComponent<PlayerMotor>();
        animatorSynch = GetComponent<PlayerAnimator>();
        cameraHandler = transform.GetChild(1).GetComponent<CameraHandler>();

        if (localPlayerIntance == null && photonView.isMine) {
            localPlayerIntance = this.gameObject;
        }
    }
    /// <summary>
    /// Only the owner reads "Skin" from its own Photon player properties, and the cast expects an
    /// int there. Remote copies keep skinID 0, so Init(0) first shows the woman model; the stream
    /// later switches to the man model if the owner's skin is 1.
    /// </summary>
    private void Start() {
        if (photonView.isMine) {
            skinID = (int)PhotonNetwork.player.CustomProperties["Skin"];
        }
        Init(skinID);

        // The owner sends the starting bed state as a buffered RPC, so players who join later replay it.
        if (photonView.isMine) {
            PlayerSleep(inBed);
        }
    }

    /// <summary>
    /// Camera handler, animator sync and this controller all end up driving the same Animator, so a
    /// later Init re-points all three at once.
    /// </summary>
    private void Init(int id) {
        switch (id) {
            case 1:
                manObject.SetActive(true);
                womanObject.SetActive(false);
                animator = manObject.GetComponent<Animator>();
                break;
            default:
                womanObject.SetActive(true);
                manObject.SetActive(false);
                animator = womanObject.GetComponent<Animator>();
                break;
        }
        currentID = id;
        cameraHandler.CurrentAnimator = animator;
        animatorSynch.CurrentAnimator = animator;
    }

    /// <summary>
    /// Input is handled only by the owner, and only after Init has found an Animator.
    /// </summary>
    private void Update() {
        if (animator == null || !photonView.isMine) {
            return;
        }

        //Movement
        float moveVert = TouchControls.MobileInput.GetAxis("Joystick").y;
        float moveHor = TouchControls.MobileInput.GetAxis("Joystick").x;

        Vector3 moveHorizontal = transform.right * moveHor;
        Vector3 moveVertical = transform.forward * moveVert;

        // Swimming takes precedence over sprinting. For example, with moveSpeed 4, swimming gives
        // 2.8, stick forward past 0.5 gives 8, and anything else gives 4.
        if (swimming) { speed = characterProperties.moveSpeed * 0.7f; }
        else if (moveVert > 0.5f) { speed = characterProperties.moveSpeed * 2f;  }
        else { speed = characterProperties.moveSpeed; }

        // Normalizing means any non-zero stick tilt moves at the full chosen speed, and diagonals
        // are no faster than straight moves.
        Vector3 velocity = (moveHorizontal + moveVertical).normalized * speed;

        animator.SetFloat("vertical", moveVert);
        animator.SetFloat("horizontal", moveHor);

        // DancePlay sets "work" to 12 or more, so any movement cancels a dance by resetting it to
        // 0.
        if (!velocity.Equals(Vector3.zero) && animator.GetFloat("work") > 11) { animator.SetFloat("work", 0f);  }

        motor.Move(velocity);

        // Touchpad turning applies only while characterProperties.freezView is set.
        if (characterProperties.freezView) {
            //Camera rotation
            float turnInput = TouchControls.MobileInput.GetAxis("Touchpad").x;
            float turnAngle = turnInput * characterProperties.turnSpeed;
            motor.Rotate(turnAngle);
        }

        //Jumping
        if (TouchControls.MobileInput.GetAction("Jump", TouchControls.EActionEvent.Click) && characterProperties.isGround && Time.time > nextJumpTime) {
            animator.SetBool("jump", true);
            animator.SetFloat("work", 0f);
            characterProperties.isJumping = true;
            characterProperties.isGround = false;
            motor.Jump(characterProperties.jumpHeight);
            nextJumpTime = Time.time + 1.8f;
        }
    }

    /// <summary>
    /// Sends RpcGoBed to all clients, buffered. When no hammock has been touched it sends -9999,
    /// and RpcGoBed skips the bed lookup for that value.
    /// </summary>
    private void PlayerSleep(bool state) {
        var pos = transform.position;
        if (!state) { transform.position = pos; }
        if (tBed != null) {
            photonView.RPC("RpcGoBed", PhotonTargets.AllBuffered, state, tBed.GetComponent<PhotonView>().viewID);
        }
        else {
            photonView.RPC("RpcGoBed", PhotonTargets.AllBuffered, state, -9999);
        }
    }

    [PunRPC]
    private IEnumerator RpcGoBed(bool state, int bedId) {
        Transform bed = null;
        if (bedId != -9999) { bed = PhotonView.Find(bedId).transform; }
        if (animator) { animator.SetBool("sleep", state); }

        if (state && bed != null) {
            // Only when entering a known bed: the player is snapped to the bed's position with
            // zero rotation.
            transform.rotation = Quaternion.Euler(Vector3.zero);
            transform.position = bed.position;
        }
        inBed = state;
        yield return new WaitForSeconds(1f);
        motor.IsKinematic(state);
    }

    /// <summary>
    /// Starts a timed animation only when "work" is idle (0). States 7 and 11 always start,
    /// overriding whatever is playing. PlayAnimation holds the value for one second and then sets
    /// "work" back to 0.
    /// </summary>
    public void AnimatorPlay(float state) {
        if (animator.GetFloat("work") == 0f || state == 7f || state == 11f) { StartCoroutine(PlayAnimation(state)); }
    }

    /// <summary>
    /// Cycles from 12 up to the range passed to DancePlay.
    /// </summary>
    private int currentDanceStyle = 12;

    /// <summary>
    /// Each call advances the style, wrapping past the range. With range 14, successive calls give
    /// 12, 13, 14, then 12 again. The counter advances even when the dance is not applied. A dance
    /// is applied only when idle or already dancing within the range.
    /// </summary>
    public void DancePlay(int range) {
        if (currentDanceStyle < 12 || currentDanceStyle > range) { currentDanceStyle = 12; }
        var val = currentDanceStyle;
        currentDanceStyle++;
        var state = animator.GetFloat("work");

        if (state == 0f || (state >= 12 && state <= range)) {
            animator.SetFloat("work", val);
            // Replays the current layer-0 state from its start so the new "work" value takes
            // effect immediately.
            animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
        }
    }

    /// <summary>
    /// Unlike the one-argument overload, this holds the value until called with val false, which
    /// sets "work" to 0. State 6 also schedules ActiveFloat by name one second later.
    /// </summary>
    public void AnimatorPlay(float state, bool val) {
        if (val) {
            animator.SetFloat("work", state);
            animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
            if (state == 6f) { Invoke("ActiveFloat", 1f); }
        }
        else { animator.SetFloat("work", 0f); }
    }

    /// <summary>
    /// Hides the float objects on all clients, buffered for late joiners.
    /// </summary>
    public void DectiveFloat() {
        photonView.RPC("RpcFloatChange", PhotonTargets.AllBuffered, false, skinID);
    }

    private void ActiveFloat() {
        photonView.RPC("RpcFloatChange", PhotonTargets.AllBuffered, true, skinID);
    }

    [PunRPC]
    public void RpcFloatChange(bool val, int skin) {
        if (skin == 1) {
            float_M.SetActive(val);
            floatChild_M.SetActive(val);
        }
        else {
            float_W.SetActive(val);
            floatChild_W.SetActive(val);
        }
    }

    private IEnumerator PlayAnimation(float state) {
        animator.SetFloat("work", state);
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
        yield return new WaitForSeconds(1f);
        animator.SetFloat("work", 0f);
    }

    /// <summary>
    /// The tool last shown by RpcChangeTool. Each call hides it first, so these calls keep at most
    /// one tool visible.
    /// </summary>
    private GameObject previousTool;
    /// <summary>
    /// Buffered to all clients with the owner's skinID. Every call is added to the room buffer, and
    /// late joiners replay the calls in order.
    /// </summary>
    public void ChangeTool(string name, bool state) {
        photonView.RPC("RpcChangeTool", PhotonTargets.AllBuffered, name, state, skinID);
    }

    [PunRPC]
    private void RpcChangeTool(string name, bool state, int skin) {
        GameObject tool = null;

        if (previousTool != null) {
            previousTool.SetActive(false);
        }

        if (state) {
            switch (name) {
                case "Axe1":
                    if (skin == 1) { tool = axe1_M; }
                    else { tool = axe1_W; }
                    break;
                case "Axe2":
                    if (skin == 1) { tool = axe2_M; }
                    else { tool = axe2_W; }
                    break;
                case "Axe3":
                    if (skin == 1) { tool = axe3_M; }
                    else { tool = axe3_W; }
                    break;
                case "Rog":
                    if (skin == 1) { tool = rog_M; }
                    else { tool = rog_W; }
                    break;
                case "Hammer1":
                    if (skin == 1) { tool = hammer1_M; }
                    else { tool = hammer1_W; }
                    break;
                case "Hammer2":
                    if (skin == 1) { tool = hammer2_M; }
                    else { tool = hammer2_W; }
                    break;
                case "Hammer3":
                    if (skin == 1) { tool = hammer3_M; }
                    else { tool = hammer3_W; }
                    break;
                case "Crowbar":
                    if (skin == 1) { tool = crowbar_M; }
                    else { tool = crowbar_W; }
                    break;
                case "Hook1":
                    if (skin == 1) { tool = hook1_M; }
                    else { tool = hook1_W; }
                    // Hook1 to Hook6 write HookID 0 to 5 into the Hook component on the tool's
                    // parent, when a parent exists.
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 0; }
                    break;
                case "Hook2":
                    if (skin == 1) { tool = hook2_M; }
                    else { tool = hook2_W; }
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 1; }
                    break;
                case "Hook3":
                    if (skin == 1) { tool = hook3_M; }
                    else { tool = hook3_W; }
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 2; }
                    break;
                case "Hook4":
                    if (skin == 1) { tool = hook4_M; }
                    else { tool = hook4_W; }
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 3; }
                    break;
                case "Hook5":
                    if (skin == 1) { tool = hook5_M; }
                    else { tool = hook5_W; }
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 4; }
                    break;
                case "Hook6":
                    if (skin == 1) { tool = hook6_M; }
                    else { tool = hook6_W; }
                    if (tool.transform.parent != null) { tool.transform.parent.GetComponent<Hook>().HookID = 5; }
                    break;
                case "Gun":
                    if (skin == 1) { tool = pistol_M; }
                    else { tool = pistol_W; }
                    break;
                case "Torch1":
                    if (skin == 1) { tool = torch1_M; }
                    else { tool = torch1_W; }
                    break;
                case "Torch2":
                    if (skin == 1) { tool = torch2_M; }
                    else { tool = torch2_W; }
                    break;
                case "Torch3":
                    if (skin == 1) { tool = torch3_M; }
                    else { tool = torch3_W; }
                    break;
                case "Spear1":
                    if (skin == 1) { tool = spear1_M; }
                    else { tool = spear1_W; }
                    break;
                case "Spear2":
                    if (skin == 1) { tool = spear2_M; }
                    else { tool = spear2_W; }
                    break;
                case "Spear3":
                    if (skin == 1) { tool = spear3_M; }
                    else { tool = spear3_W; }
                    break;
                case "Spear4":
                    if (skin == 1) { tool = spear4_M; }
                    else { tool = spear4_W; }
                    break;
                default:
                    tool = null;
                    break;
            }
        }

        if (tool != null) {
            tool.SetActive(state);
            previousTool = tool;
        }
    }


    //Grounded logic
    [SerializeField]
    private Transform worldTarget;

    /// <summary>
    /// Only the owner reacts to collisions; remote copies get their state through the RPCs and the
    /// stream.
    /// </summary>
    private void OnCollisionEnter(Collision other) {
        if (!photonView.isMine) {
            return;
        }
        // OR-ing the layer bit into the mask leaves it unchanged only if that bit is already set.
        // For example, layer 8 gives 1<<8 = 256, which matches when the mask contains 256.
        if (groundLayers == (groundLayers | (1 << other.gameObject.layer))) {
            if (animator) { animator.SetBool("jump", false); }
            characterProperties.isGround = true;
            characterProperties.isJumping = false;
        }

        // Water also counts as ground, so jumping stays possible while swimming.
        if (other.gameObject.tag == "Water" && animator != null) {
            animator.SetBool("water", true);
            animator.SetBool("jump", false);
            characterProperties.isGround = true;
            characterProperties.isJumping = false;
            swimming = true;
        }
        // Contains matches any tag that includes "Hammock".
        if (other.gameObject.tag.Contains("Hammock")) {
            tBed = other.transform;
        }

        // Each new contact with a Defence-tagged object requests 0.05 of damage; PlayerStats then
        // scales it by defence.
        if (other.gameObject.tag.Contains("Defence") && Health > 0f) {
            Health -= 0.05f;
        }
        // Climbing out needs swimming, a Foundation contact and the stick pushed forward past 0.2.
        // The motor is then sent toward worldTarget.
        if (Swimm && other.gameObject.tag == "Foundation" && TouchControls.MobileInput.GetAxis("Joystick").y > 0.2f && animator != null) {
            animator.SetBool("water", false);
            swimming = false;
            animator.SetBool("climb", true);
            motor.Climb(worldTarget.position);

        }
    }

    /// <summary>
    /// Clears the climb flag and passes Vector3.zero to motor.Climb.
    /// </summary>
    public void ClimbUp() {
        animator.SetBool("climb", false);
        motor.Climb(Vector3.zero);
    }

    private void OnCollisionExit(Collision collision) {
        if (!photonView.isMine) {
            return;
        }
        if (collision.gameObject.tag == "Water" && animator != null) {
            animator.SetBool("water", false);
            swimming = false;
        }
    }
    //Ground logic

    public void ResetPosition(Vector3 pos) {
        motor.PositionReset(pos);
    }

    /// <summary>
    /// The write order must match the read order. Reading assigns Health through PlayerStats, whose
    /// setter scales any decrease by the local inventory's DefenceValue. inBed is written directly,
    /// so no bed RPC is sent again. Init runs only when the skin differs from the one already
    /// applied.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(Health);
            stream.SendNext(characterProperties.isRemoving);
            stream.SendNext(inBed);
            stream.SendNext(skinID);
        }
        else {
            Health = (float)stream.ReceiveNext();
            characterProperties.isRemoving = (bool)stream.ReceiveNext();
            inBed = (bool)stream.ReceiveNext();
            skinID = (int)stream.ReceiveNext();

            if (skinID != currentID) {
                Init(skinID);
            }
        }
    }
}
