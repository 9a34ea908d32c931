// Plain stand-in for Photon Chat (c. 2017; ExitGames.Client.Photon.Chat: IChatClientListener, ChatChannel,
// ChatState, AuthenticationValues), written from the game's calls.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatChannel
	{
		internal ChatChannel() { }

		public readonly List<object> Messages = new List<object>();
	}
}
