// Plain stand-in for the Photon PUN classic 1.x game server, written from the game's calls: the rooms live in this
// process. This program's client is PhotonNetwork.player.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class PhotonServer
{
	internal static readonly List<Room> rooms = new List<Room>();

	// Engine.Reset から: 部屋、チャットサーバー、この処理のクライアントを初めの状態に
	internal static void reset()
	{
		rooms.Clear();
		ExitGames.Client.Photon.Chat.ChatClient.reset();
		PhotonNetwork.reset();
	}

	internal static Room find(string name) { return rooms.FirstOrDefault(r => r.Name == name); }

	internal static Room create(string name, RoomOptions options)
	{
		Room r = new Room { Name = name, visible = options.isVisible, maxPlayers = options.maxPlayers };
		rooms.Add(r);
		return r;
	}

	// 入室した人の ID は部屋ごとの通し番号
	internal static void join(Room room, PhotonPlayer p)
	{
		p.ID = ++room.lastActorId;
		room.players.Add(p);
		if (PhotonNetwork.room == room && p != PhotonNetwork.player) Engine.Broadcast("OnPhotonPlayerConnected", p);
	}

	// 最後の人が出ると部屋は消える。マスターが出ると次に古い人がマスター
	internal static void leave(Room room, PhotonPlayer p)
	{
		bool wasMaster = room.players[0] == p;
		room.players.Remove(p);
		if (room.players.Count == 0) {
			rooms.Remove(room);
		} else if (PhotonNetwork.room == room && p != PhotonNetwork.player) {
			Engine.Broadcast("OnPhotonPlayerDisconnected", p);
			if (wasMaster) Engine.Broadcast("OnMasterClientSwitched", room.players[0]);
		}
	}
}
