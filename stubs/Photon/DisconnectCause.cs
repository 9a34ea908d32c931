// Plain stand-in for Photon PUN classic 1.x (RoomInfo, Room, RoomOptions, TypedLobby, ServerSettings,
// DisconnectCause), written from the game's calls.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// この代替は接続が切れないので値はない
public enum DisconnectCause
{
}
