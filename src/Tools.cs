using UnityEngine;

/// <summary>
/// Tool strikes: a ray from the player's camera straight ahead, up to hitDistance, against hitMask.
/// </summary>
public class Tools : MonoBehaviour
{
	[SerializeField] private Camera playerCamera;
	[SerializeField] private float hitDistance = 3f;
	[SerializeField] private LayerMask hitMask;

	/// <summary>
	/// A hit on a grown palm (tagged "Palm" by Growing) takes damage from its TreeHp.
	/// </summary>
	public void UseAxe(int damage)
	{
		Collider hit = Cast();
		if (hit != null && hit.tag == "Palm")
		{
			Growing palm = hit.GetComponentInParent<Growing>();
			if (palm != null)
				palm.TreeHp -= damage;
		}
	}

	/// <summary>
	/// Spear and gun: a hit on the shark takes damage from its SharkHealth.
	/// </summary>
	public void UseSpear(int damage)
	{
		Collider hit = Cast();
		if (hit != null)
		{
			SharkController shark = hit.GetComponentInParent<SharkController>();
			if (shark != null)
				shark.SharkHealth -= damage;
		}
	}

	private Collider Cast()
	{
		RaycastHit hit;
		Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
		if (Physics.Raycast(ray, out hit, hitDistance, hitMask))
			return hit.collider;
		return null;
	}
}
