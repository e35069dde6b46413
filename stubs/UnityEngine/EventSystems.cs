// Stand-in for Unity's UI event system: the pointer/drag handler interfaces, the event data and
// EventTrigger. Nothing hit-tests the screen; the host calls the handlers as the event system would.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	// The most recently enabled event system, as in Unity.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }
		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped; Unity's event data keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
		public int clickCount;
		public GameObject pointerPress;
		public GameObject pointerDrag;
	}

	/// <summary>
	/// Only PointerClick exists and EventTrigger answers only clicks, while Unity's trigger also
	/// handles pointer enter, exit, down, up, drag, drop, scroll and other events.
	/// </summary>
	public enum EventTriggerType { PointerClick }

	public class EventTrigger : MonoBehaviour, IPointerClickHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == EventTriggerType.PointerClick) e.callback.Invoke(eventData);
		}
	}
}
