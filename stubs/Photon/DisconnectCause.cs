// Plain stand-in for Photon PUN classic 1.x (RoomInfo, Room, RoomOptions, TypedLobby, ServerSettings,
// DisconnectCause), written from the game's calls.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// 回線が切れた時 (PhotonNetwork.LoseConnection) の理由だけ
public enum DisconnectCause
{
	DisconnectByClientTimeout = 1040,
}
