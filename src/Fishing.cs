/*
 * Casts a networked float from a rod and runs a timed bite that the player can catch by tapping a
 * button. Enabling the rod arms a cast. The owner's LateUpdate then launches the float, counts
 * time, and from 20 seconds shows the catch button and tugs the float down until 23 seconds. A tap
 * adds one fish to the inventory. A tap, a timeout and disabling the rod all end in ResetRog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fishing : MonoBehaviour
{
    [SerializeField] private GameObject defaultBtn;
    [SerializeField] private Sprite catchIcon;
    [SerializeField] private PlayerController playerController;
    [SerializeField] private Inventory inventory;
    [SerializeField] private Transform tCamera;
    private bool fishing;
    private float fishingTime;
    private Transform tFloat;
    private Rigidbody rigidbody;
    private LineRenderer lineRenderer;
    private Animator animator;
    private Button catched;
    private PhotonView floatView;

    void Awake()
    {
        tFloat = transform.GetChild(0);
        rigidbody = tFloat.GetComponent<Rigidbody>();
        lineRenderer = GetComponent<LineRenderer>();
        animator = defaultBtn.GetComponent<Animator>();
        catched = defaultBtn.GetComponent<Button>();
        floatView = tFloat.GetComponent<PhotonView>();
    }

    // Use this for initialization
    void OnEnable()
    {
        // Makes the owner's next LateUpdate perform the cast.
        fishing = true;
        tFloat.SetParent(transform);
    }



    void OnDisable()
    {
        ResetRog(true);
    }


    // Update is called once per frame
    void LateUpdate()
    {
        // Only the owner of the float's PhotonView simulates the cast and the bite.
        if (floatView.isMine)
        {
            if (fishing)
            {
                catched.image.sprite = catchIcon;
                tFloat.localPosition = Vector3.zero;
                tFloat.SetParent(null);
                rigidbody.isKinematic = false;
                fishing = false;
                // The float starts at the rod's origin and is launched along the camera's forward
                // direction.
                rigidbody.AddForce(tCamera.forward * 6.0f, ForceMode.Impulse);
            }
            else
            {
                fishingTime += Time.deltaTime;
                if (fishingTime >= 20.0f)
                {
                    // Checking the animator flag makes this block run once per bite, and clearing
                    // listeners first stops repeated bites from stacking click handlers.
                    if (animator.enabled == false)
                    {
                        animator.enabled = true;
                        defaultBtn.SetActive(true);
                        catched.onClick.RemoveAllListeners();
                        catched.onClick.AddListener(delegate
                        {
                            inventory.TakeItem("Fish", 1);
                            ResetRog(false);
                        });
                    }
                    

                    // The downward tug is an impulse of 0.002 per frame, rising to 0.003 once 21
                    // seconds have passed.
                    if (fishingTime < 21.0f)
                    {
                        rigidbody.AddForce(-tFloat.up * 0.002f, ForceMode.Impulse);
                    }
                    else
                    {
                        rigidbody.AddForce(-tFloat.up * 0.003f, ForceMode.Impulse);
                    }

                    // Without a tap, the catch window closes after three seconds with no fish.
                    if (fishingTime >= 23.0f)
                    {
                        ResetRog(false);
                    }
                }
            }
        }
        // The line is drawn on every client, whether or not it owns the float.
        lineRenderer.SetPosition(0, tFloat.position);
        lineRenderer.SetPosition(1, transform.position);
        if (gameObject.activeSelf && transform.childCount > 0)
        {
            tFloat.SetParent(null);
        }
        else if (!gameObject.activeSelf && transform.childCount == 0)
        {
            tFloat.SetParent(transform);
        }
    }
    private void ResetRog(bool isDisable)
    {
        // When called from OnDisable, the float is not reparented and the player animation is not
        // played.
        if (!isDisable)
        {
            tFloat.SetParent(transform);
            playerController.AnimatorPlay(7f);
        }
        fishingTime = 0.0f;
        animator.enabled = false;
        defaultBtn.SetActive(false);
        if (rigidbody != null)
        {
            tFloat.localPosition = Vector3.zero;
            rigidbody.isKinematic = true;
        }
        playerController.DectiveFloat();
    }
}
