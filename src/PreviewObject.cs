/*
 * Colors a building preview green or red each frame, based on what its trigger touches. The
 * triggers record colliders on layer 0 and count water colliders on layer 4. The sort then decides
 * which overlaps are required or forbidden, often also checking a child PreviewObject that records
 * its own contacts. Instances marked second only collect contacts for a parent and never judge or
 * recolor.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreviewObject : MonoBehaviour 
{
	private Material previewRed;
	private Material previewGreen;
	/// <summary>
	/// Layer 0 colliders currently inside the trigger; fit checks read the child's list as well.
	/// </summary>
	[HideInInspector] public List<Collider> col = new List<Collider> ();
	private LayerMask checkLayer;
	/// <summary>
	/// Number of water colliders touching. Water status clears only when the last one leaves, so
	/// touching two and leaving one keeps it.
	/// </summary>
	private int waterCount;
	private bool isBuildable;
	public bool IsBuildiable { get { return isBuildable; } }

	[SerializeField] private bool second;
	[SerializeField] private PreviewObject childCollider;
	[SerializeField] ObjectSorts sort;
	[SerializeField] private Transform graphics;

	private void Awake()
	{
		previewRed = Resources.Load ("Materials/PreviewRed", typeof(Material)) as Material;
		previewGreen = Resources.Load ("Materials/PreviewGreen", typeof(Material)) as Material;
	}

	private void Update()
	{
        if (!second)
        {
            CheckIsBuildeble ();
        }
	}

	private void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.layer == 0)
        {
            col.Add (other);
        }

		if (other.gameObject.layer == 4) 
		{
			waterCount++;
			// Layer 4 is stored in the mask field and later compared with 4 as a plain number.
			checkLayer = 4;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == 0) 
		{
			col.Remove (other);
		}

		if (other.gameObject.layer == 4 && --waterCount == 0) 
		{
			checkLayer = 0;
		}
	}

	public void CheckIsBuildeble()
	{
		switch (sort) 
		{
		case ObjectSorts.foundation:
		{
			// Foundations need no overlap and contact with water.
			if (col.Count == 0 && checkLayer == 4) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.defense:
		{
			// Most sorts need an empty main trigger and at least one contact in the child's
			// trigger. Defense also needs water, while roofs and hoist areas need no water.
			if (col.Count == 0 && childCollider.col.Count >= 1 && checkLayer == 4) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.bridge:
		{
			if (col.Count == 0 && childCollider.col.Count >= 1) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.roof:
		{
			if (col.Count == 0 && childCollider.col.Count >= 1 && checkLayer != 4) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.wall:
		{
				if (col.Count == 0 && childCollider.col.Count >= 1)
				{
					isBuildable = true;
				} 
				else
				{
					isBuildable = false;	
				}
			break;
		}
		case ObjectSorts.ladder:
		{
			if (col.Count == 0 && childCollider.col.Count >= 1) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.hoist: 
		{
			// A hoist needs exactly one overlap in its main trigger.
			if (col.Count == 1 && childCollider.col.Count >= 1) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.hoist_area: 
		{
			if (col.Count == 0 && childCollider.col.Count > 0 && checkLayer != 4) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.fence: 
		{
			// Fences reverse the rule: something in the main trigger and nothing in the child's.
			if (col.Count >= 1 && childCollider.col.Count == 0) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		case ObjectSorts.decoration: 
		{
			if (col.Count == 0 && childCollider.col.Count > 0) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		default: 
		{
			if (col.Count == 0 && childCollider.col.Count > 0) 
			{
				isBuildable = true;
			} 
			else
			{
				isBuildable = false;	
			}
			break;
		}
		}

		if (isBuildable) 
		{
			// Every renderer under graphics is recolored each frame, so the color always matches
			// the latest check.
			var renderers = graphics.GetComponentsInChildren <Renderer>();
			foreach (var n in renderers) 
			{
				n.material = previewGreen;
			}
		} 
		else
		{
			var renderers = graphics.GetComponentsInChildren <Renderer>();
			foreach (var n in renderers) 
			{
				n.material = previewRed;
			}
		}
	}
}
