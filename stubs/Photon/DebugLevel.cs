// Plain stand-in for Photon PUN / Photon Chat (ExitGames.Client.Photon: Hashtable, ConnectionProtocol, DebugLevel),
// written from the game's calls.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum DebugLevel
	{
	}
}
