/*
 * A networked piece that holds its recipe view, used for refunds, and a few plain values; setting
 * the int value above the block health asks the game manager to remove this piece.
 */
using UnityEngine;

public class CraftedItem : Photon.PunBehaviour 
{
	[SerializeField] private ItemPreview itemPreview;
	public ItemPreview ItemView { get { return itemPreview; } }

	private bool _someBoolValue;
	public bool SomeBoolValue 
	{
		get { return _someBoolValue; }
		set { _someBoolValue = value; }
	}

	private float _someFloatValue;
	public float SomeFloatValue 
	{
		get { return _someFloatValue; }
		set { _someFloatValue = value; }
	}

	[SerializeField] private int blockHealth = 100;
	private int _someIntValue;
	public int SomeIntValue 
	{
		get { return _someIntValue; }
		set 
		{ 
			_someIntValue = value; 

			// Removal needs the manager set through GMScript first. Every later set above the
			// limit, 100 by default, repeats the call.
			if (_someIntValue > blockHealth && gameManager != null) 
			{
				gameManager.RemoveElement (transform.name, transform.localPosition, photonView.viewID);
			}
		}
	}

	private string _someStringValue;
	public string SomeStringValue 
	{
		get { return _someStringValue; }
		set { _someStringValue = value; }
	}

	private GameManager gameManager;
	public GameManager GMScript 
	{
		set { gameManager = value; }
	}

	public void RemoveCraft()
	{

	}
}
