using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message feed: anything may add to message, and the HUD shows the oldest entry for showTime
/// seconds, then drops it and shows the next.
/// </summary>
public class MessageArray : MonoBehaviour
{
	public static List<string> message = new List<string>();

	[SerializeField] private Text messageText;
	[SerializeField] private float showTime = 3f;

	private float shownFor;

	private void Update()
	{
		if (message.Count == 0)
		{
			messageText.text = string.Empty;
			return;
		}

		messageText.text = message[0];
		shownFor += Time.deltaTime;
		if (shownFor >= showTime)
		{
			message.RemoveAt(0);
			shownFor = 0f;
		}
	}
}
