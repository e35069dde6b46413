/*
 * Forwards drops and clicks on an inventory slot as events carrying the slot, for a subscriber to
 * act on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class Slot : MonoBehaviour, IDropHandler, IPointerClickHandler {

    [SerializeField] private SlotType type;

    public event Action<Slot> OnDropEvent;
    public event Action<Slot> OnHideTooltipEvent;

    #region Properties
    public SlotType slotType {
        get { return type; }
    }
    #endregion

    private void OnValidate() {
        // In the editor, a non-Cell slot is renamed after its type, so type X becomes "X Slot".
        if (type != SlotType.Cell) {
            gameObject.name = type.ToString()+ " Slot";
        }
    }

    public void OnDrop(PointerEventData eventData) {
        if (OnDropEvent != null)
            OnDropEvent(this);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // The tooltip is hidden only when the pressed object has no child transforms, for example
        // an empty slot.
        if (OnHideTooltipEvent != null && eventData.pointerPress.transform.childCount == 0) {
            OnHideTooltipEvent(this);
        }
    }
}
