// Plain stand-in for Photon Chat's ChatChannel (c. 2017; ExitGames.Client.Photon.Chat): its messages.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatChannel
	{
		internal ChatChannel() { }

		public readonly List<object> Messages = new List<object>();
	}
}
