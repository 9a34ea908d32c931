// Plain stand-in for Photon PUN classic 1.x's Room: the room this client is in.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly Hashtable customProperties = new Hashtable();
	internal bool visible;
	internal int maxPlayers, lastActorId;
	internal bool full { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		foreach (var p in propertiesToSet) customProperties[p.Key] = p.Value;
	}
}
