/*
 * Toggles equipped clothing meshes on a character for every client, hiding the matching default
 * mesh while an item occupies its slot.
 */
using UnityEngine;

public class CharacterClothes : Photon.PunBehaviour {
	[Header("Man Clothes:")]
	[SerializeField] GameObject manDefault;
	[SerializeField] GameObject[] manClothes;
	[Header("Woman Clothes:")]
	[SerializeField] GameObject womanDefaultLif;
	[SerializeField] GameObject womanDefaultShort;
	[SerializeField] GameObject womanDefaultHair;
	[SerializeField] GameObject[] womanClothes;

	public void Setup(Item _item, bool _enable) {
		// Buffered to all clients so players joining later replay each equip and unequip in order.
		if(photonView.isMine)
			photonView.RPC("RpcClothActivation", PhotonTargets.AllBuffered,
				_item.ItemName, _item.ItemEquipmentType, _item.CharType, _enable);
	}

	[PunRPC]
	void RpcClothActivation(string _name, SlotType _equipType, CharacterType _charType, bool _enable) {
		GameObject[] clothes;
		if(_charType == CharacterType.Man) {
			clothes = manClothes;
			if(_equipType == SlotType.Legs) manDefault.SetActive(!_enable);
		} else {
			clothes = womanClothes;
			if(_equipType == SlotType.Body) {
				womanDefaultLif.SetActive(!_enable);
			} else if(_equipType == SlotType.Legs) {
				womanDefaultShort.SetActive(!_enable);
			} else if(_equipType == SlotType.Head) {
				womanDefaultHair.SetActive(!_enable);
			}
		}

		// Clothes are matched by GameObject name against the item name, so every object with that
		// name is toggled.
		for(int a = 0; a < clothes.Length; a++) {
			if(clothes[a].name == _name) {
				clothes[a].SetActive(_enable);
			}
		}
	}
}
