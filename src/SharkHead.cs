using UnityEngine;

public class SharkHead : MonoBehaviour
{
	[SerializeField]
	private SharkController shark;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Foundation" || other.tag == "Trap")
		{
			// A bite only counts while attacks are enabled, the shark is unblocked, alive and
			// under 5 bites. Each bite adds 5 damage to the part and 1 to SharkDmgCount.
			if (SharkController.canAttack && !shark.IsObstacle && shark.SharkDmgCount < 5 && shark.SharkHealth > 0.0f)
			{
				shark.IsAttack = true;
				shark.SharkDmgCount++;
				other.gameObject.GetComponent<CraftedItem>().SomeIntValue += 5;
			}
		}
		if (other.tag == "Player" && SharkController.isAttackPlayer && !shark.IsObstacle)
		{
			// Costs 0.025 per trigger entry, not per second.
			other.GetComponent<PlayerController>().Health -= 0.025f;
		}
	}
};
