// Plain stand-in for Photon PUN classic 1.x (RoomInfo, Room, RoomOptions, TypedLobby, ServerSettings,
// DisconnectCause), written from the game's calls.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomOptions
{
	public bool isVisible { get; set; } = true;
	// 0 は人数制限なし
	public int maxPlayers { get; set; }
}
