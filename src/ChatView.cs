/*
 * Shows the multiplayer chat. Outgoing text goes to a ChatManager found on the
 * GameController-tagged object, and Awake registers this view with that manager as its
 * ClientChatView so incoming lines can come back through ReceiveMessage. Each received line raises
 * an unread counter and becomes a time-stamped rich-text entry spawned from a prefab under the
 * chat panel. The oldest entry is dropped once maxMessages is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatView : MonoBehaviour 
{
	[SerializeField]
	private int maxMessages = 50;
	[SerializeField]
	private Text msgCountText;
	[SerializeField]
	private GameObject chatPanel;
	[SerializeField]
	private GameObject textObject;
	[SerializeField]
	private ScrollRect scrollRect;
	private int msgNotReaded = 0;
	private ChatManager chatManager;
	private List<ChatMessage> chatMessages = new List<ChatMessage>();

	private void Awake()
	{
		chatManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<ChatManager>();
		chatManager.ClientChatView = this;
	}

	public void SetMessageCount(int val)
	{
		msgNotReaded = val;

		// A positive unread count and zero get different colors.
		if(val > 0)
		{
			msgCountText.text = string.Format("<color=#ff4d4d>{0}</color>", val);
		}
		else
		{
			msgCountText.text = string.Format("<color=#ffad33>{0}</color>", val);
		}
	}

	public void SendChatMesssage(InputField msgText)
	{
		// Empty input sends nothing, and the field is cleared only after a send.
		if (msgText.text.Length > 0)
		{
			chatManager.CallRPC(PhotonNetwork.playerName, msgText.text);
			msgText.text = string.Empty;
		}
	}

	public void ReceiveMessage(string sender, string msg)
	{
		StartCoroutine(ShowChatMessage(sender, msg));
	}

	private IEnumerator ShowChatMessage(string name, string output)
	{
		// The counter is incremented first, and the new value is what gets shown.
		SetMessageCount(msgNotReaded += 1);
		string finallyMsg = string.Format("<b><color=#c0c0c0ff>[{0}]</color> <color=#ffa500ff>{1}:</color></b> <color=#ffffffff>{2}</color>", System.DateTime.Now.ToString("HH:mm:ss"), name, output);

		// Trims only one entry per message, so with maxMessages 50 the 51st line destroys the
		// first and 50 remain.
		if(chatMessages.Count >= maxMessages)
		{
			Destroy (chatMessages [0].textObject.gameObject);
			chatMessages.Remove(chatMessages [0]);
		}

		ChatMessage msg = new ChatMessage();
		GameObject newMsg = Instantiate(textObject, chatPanel.transform);
		msg.textObject = newMsg.GetComponent<Text>();
		msg.textObject.text = finallyMsg;

		chatMessages.Add(msg);
		// After a one-second delay, 0 scrolls the view to the bottom so the newest line is
		// visible.
		yield return new WaitForSeconds(1f);
		scrollRect.verticalNormalizedPosition = 0f;
	}
}

[System.Serializable]
public class ChatMessage
{
	public Text textObject;
}
