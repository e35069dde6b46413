using Photon;

/// <summary>
/// Sends chat lines to every player; the handler passes them to the registered ChatView.
/// </summary>
public class ChatManager : PunBehaviour
{
	private ChatView chatView;
	public ChatView ClientChatView
	{
		set { chatView = value; }
	}

	public void CallRPC(string sender, string message)
	{
		photonView.RPC("RpcReceiveMessage", PhotonTargets.All, sender, message);
	}

	[PunRPC]
	private void RpcReceiveMessage(string sender, string message)
	{
		if (chatView != null)
			chatView.ReceiveMessage(sender, message);
	}
}
