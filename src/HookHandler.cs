/*
 * Turns presses and releases on the hook button into Hook.Hooking, and a release also zeroes
 * Float.hookSpeed. Hook assigns HookComponent in its Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HookHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private Hook hookComponent;
	// Use this for initialization
	void Start () {
	
	}

    public Hook HookComponent {
        set { hookComponent = value; }
    }
	
	public void OnPointerDown(PointerEventData eventData) {
        if (!hookComponent.Hooking)
            hookComponent.Hooking = true;
        
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (hookComponent.Hooking)
            hookComponent.Hooking = false;
        Float.hookSpeed = 0;
    }
}
