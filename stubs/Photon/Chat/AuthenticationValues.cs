// Plain stand-in for Photon Chat (c. 2017; ExitGames.Client.Photon.Chat: IChatClientListener, ChatChannel,
// ChatState, AuthenticationValues), written from the game's calls.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public class AuthenticationValues
	{
		internal readonly string userId;

		public AuthenticationValues(string userId)
		{
			this.userId = userId;
		}
	}
}
