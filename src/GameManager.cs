/*
 * Runs the shared raft scene over Photon. Every client spawns its own player, but only the master
 * client loads the saved map, builds it, spawns the shark and floating items, and writes changes
 * back through FirebaseManager. Clients ask the master by RPC to add or remove pieces. The master
 * then creates network objects under the raft holder, keeps the map's build list in step and saves
 * it. Static pieces go under the holder's first child, which Update shows while removing and
 * otherwise hides after combining meshes.
 */
using Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : PunBehaviour
{
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private GameObject[] items;
    [SerializeField] private float spawnTimer = 25;
    [SerializeField] private CharacterProperties characterProperties;

    /// <summary>
    /// Room property "map", used as the key for every load and save.
    /// </summary>
    private string masterId;
    private string roomName;
    private MeshCombine combine;
    private Transform raftHolder;
    /// <summary>
    /// Filled only on the master client; SaveData and the RPCs that use it run only there.
    /// </summary>
    private Data map;

    /// <summary>
    /// Static, so all GameManager instances share it, and it is emptied again each time Start runs.
    /// </summary>
    public static List<CraftedItem> craftedItems;

	private void Awake()
	{
        raftHolder = GameObject.FindGameObjectWithTag("Raft").transform;
        masterId = PhotonNetwork.room.CustomProperties["map"].ToString();
        roomName = PhotonNetwork.room.CustomProperties["name"].ToString();
        combine = raftHolder.GetComponent<MeshCombine>();
	}

	private void Start()
	{
        if (playerPrefab != null)
            SpawnPlayer(playerPrefab);
        craftedItems = new List<CraftedItem>();

        // Other clients stop here and receive the built pieces as network objects created by the
        // master.
        if (!PhotonNetwork.isMasterClient)
            return;

        try
        {
            map = FirebaseManager.instance.LoadMap(masterId);
            if(!map.name.Equals(roomName))
                FirebaseManager.instance.SaveRoomName(masterId, roomName); //Update room name in DB
            foreach(Info i in map.builds)
            {
                InstantiateBuilds(i.name, new Vector3(i.position[0], i.position[1], i.position[2]),
                    new Vector3(i.rotation[0], i.rotation[1], i.rotation[2]),
                    i.someFloat, i.someBool, i.someInt, i.someStr);
            }
            // Runs once after the whole list is built, not once per piece.
            combine.Combine();
        }
        catch (KeyNotFoundException)
        {
            // Reached when loading throws KeyNotFoundException, taken here as no saved map. A new
            // map with floors at (0,0,2) and (2,0,2) is saved first and then built.
            map = new Data(roomName);
            map.builds.Add(new Info()
            {
                name = "Floor",
                position = new float[] { 0, 0, 2 },
                rotation = new float[3],
                someFloat = 0,
                someBool = false,
                someInt = 0
            });
            map.builds.Add(new Info()
            {
                name = "Floor",
                position = new float[] { 2, 0, 2 },
                rotation = new float[3],
                someFloat = 0,
                someBool = false,
                someInt = 0
            });
            FirebaseManager.instance.SaveMap(masterId, map);
            InstantiateBuilds("Floor", new Vector3(0, 0, 2), Vector3.zero, 0, false, 0, string.Empty);
            InstantiateBuilds("Floor", new Vector3(2, 0, 2), Vector3.zero, 0, false, 0, string.Empty);
        }
	}

	private void Update()
	{
        // While removing, the first child holding static pieces is shown and the second is hidden.
        // When removing ends, Combine runs before the second child is shown again. The activeSelf
        // checks make each switch happen once, not every frame.
        if (characterProperties.isRemoving)
        {
            if(!raftHolder.GetChild(0).gameObject.activeSelf)
            {
                raftHolder.GetChild(0).gameObject.SetActive(true);
                raftHolder.GetChild(1).gameObject.SetActive(false);
            }
        }
        else
        {
            if(raftHolder.GetChild(0).gameObject.activeSelf)
            {
                combine.Combine();
                raftHolder.GetChild(1).gameObject.SetActive(true);
                raftHolder.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

	public void CallRpcInstantiate(string name, Vector3 pos, Vector3 rot)
	{
        photonView.RPC("RpcInstantiateBlock", PhotonTargets.MasterClient, name, pos, rot);
	}

    /// <summary>
    /// Cancels a running shark attack and clears canAttack before asking the master to remove the
    /// piece.
    /// </summary>
    public void RemoveElement(string name, Vector3 pos, int id)
    {
        if(SharkController.isAttack)
        {
            SharkController.canAttack = false;
            SharkController.isAttack = false;
        }
        CallRpcRemove(name, pos, id);
    }

    public void CallRpcRemove(string name, Vector3 pos, int id)
    {
        photonView.RPC("RpcRemoveBlock", PhotonTargets.MasterClient, name, pos, id);
    }

    [PunRPC]
	private void RpcInstantiateBlock(string name, Vector3 position, Vector3 rotation)
    {
        // Runs only on the master because the RPC targets it; the later master check guards only
        // the save.
        InstantiateBuilds(name, position, rotation, 0, false, 0, string.Empty);

        if (PhotonNetwork.isMasterClient)
		{
			SaveNew(name, position, rotation);
		}
	}

    /// <summary>
    /// Creates the piece for all clients from the Resources path Prefabs/&lt;name&gt;. Static
    /// objects go under the holder's first child and get no stored values. Other objects get the
    /// stored values and a back reference, and go under the holder itself.
    /// </summary>
    private void InstantiateBuilds(string objectName, Vector3 objectPosition, 
        Vector3 objectRotation, float _floatVal, bool _boolVal, int _intVal, string _stringVal)
	{
        GameObject newNetObj = PhotonNetwork.Instantiate("Prefabs/" + objectName, objectPosition, Quaternion.Euler(objectRotation), 0);
        CraftedItem craftedItem = newNetObj.GetComponent<CraftedItem>();
        if (newNetObj.isStatic)
            newNetObj.transform.SetParent(raftHolder.GetChild(0));
        else
		{
            craftedItem.SomeBoolValue = _boolVal;
            craftedItem.SomeFloatValue = _floatVal;
            craftedItem.SomeIntValue = _intVal;
            craftedItem.SomeStringValue = _stringVal;
            craftedItem.GMScript = this;
            newNetObj.transform.SetParent(raftHolder);
		}
        craftedItems.Add(craftedItem);
        // Set after parenting so the passed position is read relative to the holder rather than
        // the world.
        newNetObj.transform.localPosition = objectPosition;
        newNetObj.transform.localScale = Vector3.one;
    }

	private void SaveNew(string _name, Vector3 _pos, Vector3 _rot)
    {
        // New entries always store zero, false and zero for the extra values.
        float[] pos = { _pos.x, _pos.y, _pos.z };
        float[] rot = { _rot.x, _rot.y, _rot.z };
        map.builds.Add(new Info()
        {
            name = _name,
            position = pos,
            rotation = rot,
            someFloat = 0,
            someBool = false,
            someInt = 0
		});
        combine.Combine();
        SaveData();
    }

    [PunRPC]
    private void RpcRemoveBlock(string name, Vector3 pos, int id)
    {
        // Returns before touching the map when no view has this id.
        PhotonView objToDelete = PhotonView.Find(id);
        if (objToDelete != null)
        {
            if (objToDelete.GetComponent<CraftedItem>())
            {
                CraftedItem craftedItem = objToDelete.GetComponent<CraftedItem>();
                craftedItem.RemoveCraft();
                if (craftedItems.Contains(craftedItem))
                    craftedItems.Remove(craftedItem);
            }
            PhotonNetwork.Destroy(objToDelete.gameObject);
        }
        else
            return;

        // Strips the suffix Unity adds to instances, so "Floor(Clone)" matches the saved name
        // "Floor".
        string baseName = name.Split(new char[] { '(' })[0];
        // Walks backwards so RemoveAt does not shift entries not yet visited. Every entry with
        // this name and position is removed, with a save after each, and Vector3 == compares
        // approximately.
        for (int i = map.builds.Count - 1; i >= 0; i--)
        {
            Vector3 savedPosition = new Vector3(map.builds[i].position[0], map.builds[i].position[1], map.builds[i].position[2]);
            if (map.builds[i].name.Equals(baseName) && savedPosition == pos)
            {
                map.builds.RemoveAt(i);
                SaveData();
            }
        }
    }

	private void OnApplicationQuit()
	{
        SaveData();
	}

    public void SaveData()
	{
        if (PhotonNetwork.isMasterClient)
        {
            print("Save Map");
            // Saves the tracked items together with the map under masterId; non-master clients
            // never write.
            FirebaseManager.instance.SaveProperties(masterId, craftedItems, map);
        }
	}
    private void SpawnPlayer(GameObject _prefab)
    {
        // Does nothing when a local player already exists, so a second Start cannot spawn a
        // duplicate.
        if (PlayerController.localPlayerIntance != null)
            return;

        PhotonNetwork.Instantiate(_prefab.name, Vector3.zero, Quaternion.identity, 0);

        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.Instantiate("Shark", Vector3.zero, Quaternion.identity, 0);
            StartCoroutine(SpawnItems());
        }
    }

	private System.Collections.IEnumerator SpawnItems()
	{
        while (true)
        {
            // Random.Range with ints excludes the maximum, so the index stays within items and the
            // offsets run from -15 to 14 around this object.
            int currentItem = UnityEngine.Random.Range(0, items.Length);
            PhotonNetwork.Instantiate("Prefabs/Items/" + items[currentItem].name,
                new Vector3(transform.position.x + UnityEngine.Random.Range(-15, 15), -0.5f, transform.position.z + UnityEngine.Random.Range(-15, 15)),
                Quaternion.identity, 0);
            // Loops until this behaviour's object is disabled or destroyed, spawning one item
            // every spawnTimer seconds (25 by default).
            yield return new WaitForSeconds(spawnTimer);
        }
	}

    public override void OnLeftRoom()
    {
        // Leaving the room for any reason returns to the lobby scene.
        SceneManager.LoadScene("lobby");
    }
}
