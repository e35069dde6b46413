/*
 * Floats a rigidbody on a flat water plane at height zero, drifts it across the water, and lets it
 * act either as a hook that returns to its parent or as an item that attaches to a hook over
 * Photon. Start samples the collider into local-space voxel points, merges them down to a limit,
 * and shares one Archimedes force among them. FixedUpdate then pushes up every voxel that reaches
 * below the plane, with damping. LateUpdate moves the body each frame, and collision callbacks
 * flip the shared flags isHooked, isTrap, onIsland and detectedOther that both updates read.
 */
using UnityEngine;
using System.Collections.Generic;





using Photon;

public class Float : Photon.PunBehaviour
{
    
    
    [SerializeField]
    bool isConcave;
    [SerializeField]
    float density = 500f;
    [SerializeField]
    int slicesPerAxis = 2;
    [SerializeField]
    int voxelsLimit = 16;
    [SerializeField]
    float lifeTime = 120f;
    [SerializeField]
    float speed;
    [SerializeField]
    bool itHook, canTrap, endlesslive;
    [SerializeField]
    bool isWorldObj;
    /// <summary>
    /// Seconds lived so far, counted up to lifeTime in LateUpdate.
    /// </summary>
    float timeToLive;

    private Rigidbody _rigidbody;

    
    
    
    /// <summary>
    /// Damping coefficient; the damping force per voxel is minus point velocity times this times
    /// the body mass.
    /// </summary>
    const float DAMPFER = 0.1f;
    const float WATER_DENSITY = 1000f;

    bool isHooked;
    /// <summary>
    /// Static, so one value is shared by every instance; it is set to 5 on a hook contact only
    /// while autoHook is on.
    /// </summary>
    public static int hookSpeed = 0;
    bool isTrap;

    Transform tPlayer;


    
    
    /// <summary>
    /// Half the thickness of one slice along the thinnest bounds axis; for bounds 2x1x4 and 2
    /// slices, min 1 divided by 4 gives 0.25.
    /// </summary>
    float voxelHalfHeight;
    /// <summary>
    /// Upward force given to each voxel, computed once in Start.
    /// </summary>
    Vector3 localArchimedesForce;
    List<Vector3> voxels;
    bool isMeshCollider;

    public static bool autoHook;

    public float Speed
    {
        set { speed = value; }
    }

    public bool InTrap
    {
        get { return isTrap; }
        set { isTrap = value; }
    }

    bool onIsland;
    Vector3 targetPosition;
    public Vector3 TrapPosition
    {
        set { targetPosition = value; }
    }

    Collider col;

    

    void Start()
    {
        // The transform is zeroed so the world-space collider bounds line up with local axes while
        // slicing, then restored below.
        Quaternion _oldRot = transform.rotation;
        Vector3 _oldPos = transform.position;
        transform.rotation = Quaternion.identity;
        transform.position = Vector3.zero;

        if (GetComponent<Collider>() == null) gameObject.AddComponent<BoxCollider>(); //Creating a collider
        isMeshCollider = GetComponent<MeshCollider>() != null;

        Bounds bounds = GetComponent<Collider>().bounds;
        if (bounds.size.x < bounds.size.y) voxelHalfHeight = bounds.size.x; else voxelHalfHeight = bounds.size.y;
        if (bounds.size.z < voxelHalfHeight) voxelHalfHeight = bounds.size.z;
        voxelHalfHeight /= 2 * slicesPerAxis;

        if (GetComponent<Rigidbody>() == null) gameObject.AddComponent<Rigidbody>();  //Creating a Rigidbody
        // Puts the centre of mass at the collider bounds centre, expressed in local space.
        GetComponent<Rigidbody>().centerOfMass = new Vector3(0, -bounds.extents.y * 0f, 0f) + transform.InverseTransformPoint(bounds.center);


        // Inside-mesh testing is used only for a mesh collider flagged as concave; otherwise every
        // grid cell becomes a voxel.
        voxels = SliceIntoVoxels(isMeshCollider && isConcave);

        transform.rotation = _oldRot;
        transform.position = _oldPos;

        // Example: mass 1 and density 500 give volume 0.002; with gravity -9.81, h is 19.62 N, so
        // 8 voxels get about 2.45 N each.
        float volume = GetComponent<Rigidbody>().mass / density;
        // Welding runs before the division so the force is split over the merged count.
        WeldPoints(voxels, voxelsLimit);
        float h = WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * volume;
        localArchimedesForce = new Vector3(0f, 1f, 0f) * h / voxels.Count; //Calculating archimedes' force per voxel;

        isHooked = false;
        isTrap = false;
        onIsland = false;
        detectedOther = false;
        _rigidbody = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();

        if (itHook)
        {
            tPlayer = transform.parent;
        }
    }


    void OnCollisionEnter(Collision other)
    {
        // A trapped item touching layer 10 ends its pull toward the trap in LateUpdate.
        if (isTrap && other.gameObject.layer == 10)
        {
            detectedOther = true;
        }

        if (itHook)
        {
            if (other.transform.gameObject.layer == 4 || other.transform.gameObject.layer == 0 || other.transform.gameObject.layer == 10 /*GROUND OR WATER*/)
            {
                // A hook that hits water or ground below the plane is snapped back onto it at y 0.
                if (transform.position.y < 0)
                {
                    isHooked = true;
                    gameObject.tag = "Hook";
                    if (autoHook)
                    {
                        hookSpeed = 5;
                    }
                    transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
                }
            }
            
            // Touching the player or ground makes the hook a kinematic trigger so it no longer
            // collides.
            if (other.transform.tag == "Player" || other.transform.gameObject.layer == 0 /*GROUND*/)
            {
                col.isTrigger = true;

                _rigidbody.isKinematic = true;

                isHooked = true;
                gameObject.tag = "Hook";
                if (autoHook)
                {
                    hookSpeed = 5;
                }
                
            }
        }
        else if(!isWorldObj)
        {
            if (other.transform.tag == "Hook")
            {


                // Every client gets the hook's view ID so each parents this item locally.
                if (photonView != null) photonView.RPC("RpcParent", PhotonTargets.All, other.transform.GetComponent<PhotonView>().viewID);
            }

            else if (other.transform.tag == "Island")
            {
                // Island contact stops drifting in LateUpdate and buoyancy in FixedUpdate.
                onIsland = true;
            }
        }

       
      

    }

    [PunRPC]
    void RpcParent(int obID)
    {
        PhotonView _other = PhotonView.Find(obID);

        if (_other != null && _rigidbody)
        {
            transform.SetParent(_other.transform);
            _rigidbody.isKinematic = true;
            // Holds the item at a small fixed offset from the hook.
            transform.localPosition = new Vector3(-0.1f, 0, 0); 
            col.isTrigger = true;

            // Disabling the script stops its LateUpdate and FixedUpdate, so the item simply
            // follows the hook.
            enabled = false;
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (other.transform.tag == "Island")
        {
            onIsland = false;
            // Leaving the island hands the body back to physics.
            _rigidbody.isKinematic = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        
        

        if (other.transform.gameObject.layer == 4 /*WATER*/ || other.transform.gameObject.layer == 0 /*GROUND*/)
        {
            if (transform.position.y < 0)
            {
                // Once the hook is below the plane again its collider turns solid, undoing the
                // trigger set on contact.
                col.isTrigger = false;
            }
        }
    }

    

    void LateUpdate()
    {
        if (!isTrap && !onIsland)
        {
            if (timeToLive < lifeTime)
            {
                timeToLive += Time.deltaTime;
                // With lifeTime 120, density grows by about one per second during the first 60
                // seconds.
                if (timeToLive < lifeTime / 2f)
                {
                    density += Time.deltaTime;
                }
            }
            else if (!itHook && !endlesslive && photonView != null)
            {
                photonView.RPC("RpcDestroyObject", PhotonTargets.MasterClient, photonView.viewID);
                onIsland = true;
            }

            if (!isHooked)
            {
                // The target always lies 5 units along -x and -z, so the object drifts diagonally
                // at speed units per second.
                _rigidbody.position = Vector3.MoveTowards(transform.position, transform.position - new Vector3(5, 0, 5), speed * Time.deltaTime);  //Moving the object;
            }
            else
            {
                // Only the owning client moves the hook; tPlayer is the parent captured in Start.
                if (itHook && photonView.isMine)
                {

                    if (autoHook)
                    {
                        // hookSpeed stays 0 until an autoHook contact sets it, so until then the
                        // hook does not move.
                        _rigidbody.position = Vector3.MoveTowards(transform.position, tPlayer.position, hookSpeed * Time.deltaTime);
                    }
                    else
                    {
                        _rigidbody.position = Vector3.MoveTowards(transform.position, tPlayer.position, hookSpeed * Time.deltaTime);
                    }
                }
            }
        }
        else if (isTrap && canTrap && !isHooked)
        {
            _rigidbody.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);  //Moving the object towards trap's position;

            // Within 0.4 units of the target, or after a layer-10 contact, the item is frozen and
            // the script disabled.
            if (Vector3.Distance(transform.position, targetPosition) < 0.4f || detectedOther)
            {
                _rigidbody.isKinematic = true;
                _rigidbody.useGravity = false;
                enabled = false;
            }
        }
    }



    [PunRPC]
    void RpcDestroyObject(int viewID)
    {
        PhotonView other = PhotonView.Find(viewID);
        // The view is destroyed only when the ID matches this object's own view.
        if (other != null && other == photonView)
        {
            PhotonNetwork.Destroy(other.gameObject);
        }
    }


    List<Vector3> SliceIntoVoxels(bool concave)
    {
        // Capacity is slicesPerAxis cubed, the full grid size.
        List<Vector3> voxels = new List<Vector3>(slicesPerAxis * slicesPerAxis * slicesPerAxis); //Creating required size collection for voxels
        if (concave) //if meshcollider
        {
            MeshCollider meshCollider = GetComponent<MeshCollider>();
            bool tmpConvex = meshCollider.convex;
            // The collider is made non-convex for the raycasts, and its previous setting is
            // restored afterwards.
            meshCollider.convex = false;

            Bounds colliderBounds = GetComponent<Collider>().bounds;
            for (int x = 0; x < slicesPerAxis; x++)
            {
                for (int y = 0; y < slicesPerAxis; y++)
                {
                    for (int z = 0; z < slicesPerAxis; z++)
                    {
                        // Cell centres: for min.x 0, size 2 and 2 slices, x is 0.5 and 1.5.
                        float xCoord = colliderBounds.min.x + colliderBounds.size.x / slicesPerAxis * (0.5f + x);
                        float yCoord = colliderBounds.min.y + colliderBounds.size.y / slicesPerAxis * (0.5f + y);
                        float zCoord = colliderBounds.min.z + colliderBounds.size.z / slicesPerAxis * (0.5f + z);
                        // Points are kept in local space so they rotate and move with the body.
                        Vector3 point = transform.InverseTransformPoint(new Vector3(xCoord, yCoord, zCoord));
                        if (PointIsInsideMeshCollider(meshCollider, point))
                        {
                            voxels.Add(point);
                        }
                    }
                }
            }
            if (voxels.Count == 0)
            {
                // Keeps at least one voxel so the per-voxel force division in Start is never by
                // zero.
                voxels.Add(colliderBounds.center);
            }
            meshCollider.convex = tmpConvex;
        }
        else
        {
            Bounds colliderBounds = GetComponent<Collider>().bounds;
            for (int x = 0; x < slicesPerAxis; x++)
            {
                for (int y = 0; y < slicesPerAxis; y++)
                {
                    for (int z = 0; z < slicesPerAxis; z++)
                    {
                        float xCoord = colliderBounds.min.x + colliderBounds.size.x / slicesPerAxis * (0.5f + x);
                        float yCoord = colliderBounds.min.y + colliderBounds.size.y / slicesPerAxis * (0.5f + y);
                        float zCoord = colliderBounds.min.z + colliderBounds.size.z / slicesPerAxis * (0.5f + z);
                        Vector3 point = transform.InverseTransformPoint(new Vector3(xCoord, yCoord, zCoord));
                        voxels.Add(point);
                    }
                }
            }
        }
        return voxels;
    }

    static bool PointIsInsideMeshCollider(Collider c, Vector3 p)
    {
        // A point counts as inside only if a ray ending at it hits the collider from all six axis
        // directions.
        Vector3[] directions = new Vector3[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
        foreach (Vector3 d in directions)
        {
            RaycastHit hit;
            // Each ray starts WATER_DENSITY units back along its direction and is exactly that
            // long, so it ends at the point.
            if (!c.Raycast(new Ray(p - d * WATER_DENSITY, d), out hit, WATER_DENSITY)) return false;
        }
        return true;
    }

    static void FindClosestPoints(IList<Vector3> list, out int firstIndex, out int secondIndex)
    {
        float minDistance = float.MaxValue;
        float maxDistance = float.MinValue; //Needed, if voxel count limit selected too low
        firstIndex = 0;
        secondIndex = 1;
        // Checks every unordered pair once; the first pair with the smallest distance wins, and
        // the defaults 0 and 1 stand when the list has fewer than two points.
        for (int i = 0; i < list.Count - 1; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                float d = Vector3.Distance(list[i], list[j]);
                if (d < minDistance)
                {
                    minDistance = d;
                    firstIndex = i;
                    secondIndex = j;
                }
                if (d > maxDistance)
                {
                    maxDistance = d;
                }
            }
        }
    }

    static void WeldPoints(IList<Vector3> list, int targetCount)
    {
        // Lists of two or fewer points, or a target below 2, are left as they are.
        if (list.Count <= 2 || targetCount < 2) return;
        // Each pass merges the closest pair into its midpoint; 27 points with a limit of 16 take
        // 11 passes.
        while (list.Count > targetCount)
        {
            int firstIndex;
            int secondIndex;
            FindClosestPoints(list, out firstIndex, out secondIndex);
            Vector3 weldedPoint = (list[firstIndex] + list[secondIndex]) * 0.5f;
            // secondIndex is always greater than firstIndex, so removing it first keeps firstIndex
            // valid.
            list.RemoveAt(secondIndex);
            list.RemoveAt(firstIndex);
            list.Add(weldedPoint);
        }
    }


    

    float GetWaterLevel(float x, float z)
    {
        // The water surface is the flat plane y 0, the same height the collision checks compare
        // against.
        return 0;
    }


    void FixedUpdate()
    {
        if (!onIsland)
        {
            foreach (Vector3 nVoxel in voxels)
            {
                Vector3 wsVoxel = transform.TransformPoint(nVoxel);
                float waterLevel = GetWaterLevel(wsVoxel.x, wsVoxel.z);
                // A voxel counts when its bottom edge, centre minus half height, is below the
                // water level.
                if (wsVoxel.y - voxelHalfHeight < waterLevel)
                {
                    // k is the submerged fraction: 0.5 with the centre at the surface and 1 at
                    // half a height below; with half height 0.25 and y -0.1, k is 0.7 and sqrt(k)
                    // about 0.84.
                    float k = (waterLevel - wsVoxel.y) / (2 * voxelHalfHeight) + 0.5f;
                    if (k > 1) k = 1; else if (k < 0) k = 0;
                    Vector3 vel = _rigidbody.GetPointVelocity(wsVoxel);
                    Vector3 dampingForce = -vel * DAMPFER * _rigidbody.mass;
                    Vector3 force = dampingForce + Mathf.Sqrt(k) * localArchimedesForce;
                    _rigidbody.AddForceAtPosition(force, wsVoxel);
                }
            }
        }
    }

    /// <summary>
    /// Set by layer-10 contact while trapped and read by the trap branch of LateUpdate.
    /// </summary>
    bool detectedOther;
}
