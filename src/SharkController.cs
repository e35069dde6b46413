/*
 * Drives a networked shark through four states (Idle, Attack, AttackPlayer, Die), choosing a
 * waypoint in the state switch and then moving and turning toward it each frame. After the switch,
 * flags can override the state: static isAttack, isAttackPlayer and canAttack, which SharkHead
 * also reads and writes, plus health and bite count. Trigger contacts set isObstacle, which sends
 * the shark deeper and cancels attacks. On death a coroutine waits, asks the master client to
 * spawn meat at the body's position, then resets the shark. OnPhotonSerializeView keeps health,
 * bite count and the flags in step between clients.
 */
using UnityEngine;
using System.Collections;

public class SharkController : Photon.PunBehaviour, IPunObservable
{
	/// <summary>
	/// Static, so every SharkController instance shares it; assigning through IsAttack also
	/// switches this instance to Attack.
	/// </summary>
	public static bool isAttack = false;
	[SerializeField]
	private GameObject woodParticle;
	[SerializeField]
	private float speed = 1.0f;
	private Transform tPlayer;
	private PlayerController playerController;
	private float health = 100.0f;
	/// <summary>
	/// Counts down from 15 seconds in Idle; at zero a fresh waypoint is chosen.
	/// </summary>
	private float waypointTimer;
	/// <summary>
	/// Grows only while canAttack is false; at 250 seconds attacks are enabled again.
	/// </summary>
	private float attackTimer;
	private Vector3 newWaypointlocation;
	private Coroutine respawn;
	public float SharkHealth
	{
		get
		{
			return health;
		}
		set
		{
			health = value;
		}
	}
	/// <summary>
	/// Bites counted by SharkHead; at 5 the shark drops back to Idle and the count restarts.
	/// </summary>
	private int dmgCount = 0;
	public int SharkDmgCount
	{
		get
		{
			return dmgCount;
		}
		set
		{
			dmgCount = value;
		}
	}
	[SerializeField]
	private SharkState sharkState = SharkState.Idle;
	private Animation animationComponent;
	private bool isObstacle;
	public bool IsObstacle
	{
		get
		{
			return isObstacle;
		}
	}
	public bool IsAttack
	{
		get
		{
			return isAttack;
		}
		set
		{
			isAttack = value;
			if (isAttack)
			{
				sharkState = SharkState.Attack;
			}
		}
	}
	public static bool isAttackPlayer;
	public static bool canAttack;
	/// <summary>
	/// Stays true while a SharkAttack coroutine is pending, so only one is started at a time.
	/// </summary>
	private bool playerIsTarget;
	private AudioSource audioSource;
	
	enum SharkState
	{
		Idle = 0,
		Attack,
		AttackPlayer,
		Die
	}
	
	void Awake()
	{
		animationComponent = GetComponent<Animation>();
		audioSource = GetComponent<AudioSource>();
		tPlayer = GameObject.FindGameObjectWithTag("Player").transform;
		if (tPlayer != null)
		{
			playerController = tPlayer.GetComponent<PlayerController>();
		}
		// Awake uses the same reset as respawn, so a fresh shark and a respawned one start alike.
		ResetShark();
	}
	
	private void ResetShark()
	{
		transform.position = new Vector3(20, -2, 20);
		sharkState = SharkState.Idle;
		attackTimer = 0.0f;
		health = 100.0f;
		dmgCount = 0;
		isAttack = false;
		canAttack = false;
		isAttackPlayer = false;
		isObstacle = false;
		woodParticle.SetActive(false);
		audioSource.enabled = false;
		playerIsTarget = false;
		// Clearing the handle lets the next death start a new respawn coroutine.
		respawn = null;
	}
	
	void Update() 
	{
		switch (sharkState)
		{
		case SharkState.Idle:
			if (woodParticle.activeSelf)
			{
				woodParticle.SetActive(false);
				audioSource.enabled = false;
			}
			waypointTimer -= Time.deltaTime;
			// Random.Range(50, 120) with ints gives 50 to 119, so the waypoint lies up to 119
			// units from the player, with y forced to -0.2.
			if (waypointTimer <= 0 || Vector3.Distance(transform.position, newWaypointlocation) < 2.0f)
			{
				waypointTimer = 15.0f;
				newWaypointlocation = tPlayer.position + Random.insideUnitSphere * Random.Range(50, 120);
				newWaypointlocation.y = -0.2f;
			}
			if (!animationComponent.IsPlaying("SharkIdle"))
			{
				animationComponent[animationComponent.clip.name].speed = 1.0f;
				animationComponent.Play("SharkIdle");
			}
			break;
		case SharkState.Attack:
			if (!animationComponent.IsPlaying("SharkAttack"))
			{
				// Holds the current x and z but rises to 0.37, so the shark surfaces in place
				// while biting.
				newWaypointlocation = new Vector3(transform.position.x, 0.37f, transform.position.z);
				animationComponent[animationComponent.clip.name].speed = 1.0f;
				animationComponent.Play("SharkAttack");
				if (!woodParticle.activeSelf)
				{
					woodParticle.SetActive(true);
					audioSource.enabled = true;
				}
			}
			break;
		case SharkState.AttackPlayer:
			// Within 2.5 units it rises to 0.05 just ahead of the player, unless blocked, which
			// ends the chase; farther off it closes in at -0.4.
			if (Vector3.Distance(tPlayer.position, transform.position) < 2.5f)
			{
				if (isObstacle)
				{
					isAttackPlayer = false;
					sharkState = SharkState.Idle;
				}
				else
				{
					newWaypointlocation = new Vector3(tPlayer.position.x, 0.05f, tPlayer.position.z + 2.0f);
				}
			}
			else
			{
				newWaypointlocation = new Vector3(tPlayer.position.x, -0.4f, tPlayer.position.z + 2.0f);
			}
			Quaternion targetPlayerRotation = Quaternion.LookRotation((new Vector3(tPlayer.position.x, newWaypointlocation.y, tPlayer.position.z) - transform.position).normalized);
			// RotateTowards is not scaled by deltaTime here, so the turn rate is speed degrees per
			// frame.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, targetPlayerRotation, speed);
			if (!animationComponent.IsPlaying("SharkAttack"))
			{
				animationComponent[animationComponent.clip.name].speed = 1.0f;
				animationComponent.Play("SharkAttack");
			}
			break;
		case SharkState.Die:
			if (!animationComponent.IsPlaying("SharkDie"))
			{
				animationComponent[animationComponent.clip.name].speed = 1.0f;
				animationComponent.Play("SharkDie");
				// Sinks the body to -1; the null check keeps to a single pending respawn.
				newWaypointlocation = new Vector3(transform.position.x, -1.0f, transform.position.z);
				dmgCount = 0;
				isAttack = false;
				isAttackPlayer = false;
				if (respawn == null)
				{
					respawn = StartCoroutine(SpawnNewShark());
				}
			}
			break;
		}
		
		if (!isObstacle)
		{
			transform.position = Vector3.MoveTowards(transform.position, newWaypointlocation, speed * Time.deltaTime);
		}
		else
		{
			// While blocked, the shark keeps its x and z target but dives to -3.
			transform.position = Vector3.MoveTowards(transform.position, new Vector3(newWaypointlocation.x, -3.0f, newWaypointlocation.z), speed * Time.deltaTime);
		}
		
		if (isAttackPlayer)
		{
			isAttack = false;
			sharkState = SharkState.AttackPlayer;
			// Because && binds first, this reads (not swimming and grounded) or dead, and either
			// ends the chase.
			if (!playerController.Swimm && playerController.Ground || playerController.Health <= 0.0f)
			{
				isAttackPlayer = false;
				canAttack = false;
			}
		}
		else
		{
			if (!isAttack)
			{
				if (!animationComponent.IsPlaying("SharkIdle") && health > 0)
				{
					sharkState = SharkState.Idle;
				}
				Quaternion targetRotation = Quaternion.LookRotation((newWaypointlocation - transform.position).normalized, Vector3.up);
				transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, speed * Time.deltaTime);
			}
			// A swimming, living player schedules a chase that SharkAttack confirms after 5
			// seconds.
			if (playerController.Swimm && !playerIsTarget && playerController.Health > 0.0f)
			{
				playerIsTarget = true;
				StartCoroutine(SharkAttack());
			}
		}
		// Checked after the switch, so death overrides any state set earlier in the frame.
		if (health <= 0.0f)
		{
			health = 0.0f;
			sharkState = SharkState.Die;
		}
		if (dmgCount >= 5)
		{
			isAttack = false;
			canAttack = false;
			sharkState = SharkState.Idle;
			dmgCount = 0;
		}
		if (!canAttack)
		{
			attackTimer += Time.deltaTime;
			if (attackTimer >= 250.0f)
			{
				canAttack = true;
				attackTimer = 0.0f;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Each Defence contact costs 0.5 health, so 200 contacts kill a full shark; it also
		// cancels attacks and marks a block.
		if (other.gameObject.tag.Contains("Defence"))
		{
			SharkHealth -= 0.5f;
			isAttack = false;
			isAttackPlayer = false;
			isObstacle = true;
			sharkState = SharkState.Idle;
		}
		// A default-layer contact keeps a running attack going; otherwise it blocks the shark.
		if (other.gameObject.layer == 0 && !isObstacle && !other.gameObject.tag.Contains("Defence"))
		{
			if (isAttack)
			{
				isObstacle = false;
				sharkState = SharkState.Attack;
			}
			else
			{
				isObstacle = true;
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == 0)
		{
			// Leaving any default-layer collider clears the block.
			isObstacle = false;
		}
	}
	
	IEnumerator SpawnNewShark()
	{
		yield return new WaitForSeconds(12.0f);
		// A new Vector3 carries the death position to the master client, which spawns the meat
		// across the network.
		photonView.RPC("RpcSharkLoot", PhotonTargets.MasterClient, new Vector3(transform.position.x, transform.position.y, transform.position.z));
		ResetShark();
	}
	
	[PunRPC]
	private void RpcSharkLoot(Vector3 pos)
	{
		PhotonNetwork.Instantiate("Prefabs/Items/SharkMeat", pos, Quaternion.identity, 0);
	}
	
	IEnumerator SharkAttack()
	{
		yield return new WaitForSeconds(5.0f);
		// The chase starts only if the player is still swimming after the delay.
		if (playerController.Swimm)
		{
			isAttackPlayer = true;
		}
		playerIsTarget = false;
	}
	
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Values must be read back in exactly this write order and with these types, or the casts
		// below fail.
		if (stream.isWriting)
		{
			stream.SendNext(SharkHealth);
			stream.SendNext(dmgCount);
			stream.SendNext(isObstacle);
			stream.SendNext(isAttack);
			stream.SendNext(canAttack);
			stream.SendNext(isAttackPlayer);
			stream.SendNext(playerIsTarget);
		}
		else
		{
			SharkHealth = (float)stream.ReceiveNext();
			dmgCount = (int)stream.ReceiveNext();
			isObstacle = (bool)stream.ReceiveNext();
			// Received values overwrite the static flags, which changes them for every shark on
			// this client.
			isAttack = (bool)stream.ReceiveNext();
			canAttack = (bool)stream.ReceiveNext();
			isAttackPlayer = (bool)stream.ReceiveNext();
			playerIsTarget = (bool)stream.ReceiveNext();
		}
	}
};
