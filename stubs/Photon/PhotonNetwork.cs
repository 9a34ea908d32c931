// Plain stand-in for Photon PUN classic 1.x (PhotonNetwork), written from the game's calls. One running program is
// one client of the in-process server (PhotonServer). Callbacks reach every active MonoBehaviour by method name on a
// later frame, as PUN's do. Stand-in only, for the host: LoseConnection.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();

	private static bool connected, busy;
	private static int lastUsedViewSubId, lastUsedViewSubIdStatic;
	private static readonly List<GameObject> instantiated = new List<GameObject>();

	public static PhotonPlayer player { get; private set; } = new PhotonPlayer();
	public static Room room { get; private set; }
	public static bool insideLobby { get; private set; }
	public static bool inRoom { get { return room != null; } }
	// マスタークライアントは部屋の最初の人
	public static bool isMasterClient { get { return room != null && room.players[0] == player; } }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }
	public static PhotonPlayer[] otherPlayers { get { return room == null ? new PhotonPlayer[0] : room.players.Where(p => p != player).ToArray(); } }

	internal static void reset()
	{
		connected = busy = insideLobby = false;
		room = null;
		player = new PhotonPlayer();
		instantiated.Clear();
		lastUsedViewSubId = lastUsedViewSubIdStatic = 0;
	}

	// 接続するとロビーに入る (autoJoinLobby)
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected) {
			Debug.Log("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
			return false;
		}
		connected = true;
		Engine.Post(joinLobby);
		return true;
	}

	private static void joinLobby()
	{
		insideLobby = true;
		Engine.SendToAll("OnJoinedLobby");
		Engine.SendToAll("OnReceivedRoomListUpdate");
	}

	// ロビー (マスターサーバー) にいて、他の操作の返事を待っていないときだけ部屋に入れる
	private static bool ready(string op)
	{
		if (insideLobby && !busy) {
			busy = true;
			return true;
		}
		Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby.");
		return false;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ready("JoinOrCreateRoom")) return false;
		Engine.Post(() => {
			Room r = PhotonServer.find(roomName);
			if (r == null) enter(PhotonServer.create(roomName, roomOptions), true);
			else if (r.full) failed("OnPhotonJoinRoomFailed");
			else enter(r, false);
		});
		return true;
	}

	public static bool CreateRoom(string roomName)
	{
		if (!ready("CreateRoom")) return false;
		Engine.Post(() => {
			if (PhotonServer.find(roomName) != null) failed("OnPhotonCreateRoomFailed");
			else enter(PhotonServer.create(roomName, new RoomOptions()), true);
		});
		return true;
	}

	// 空きのある公開の部屋に入る。なければ OnPhotonRandomJoinFailed
	public static bool JoinRandomRoom()
	{
		if (!ready("JoinRandomRoom")) return false;
		Engine.Post(() => {
			Room r = PhotonServer.rooms.FirstOrDefault(x => x.visible && !x.full);
			if (r == null) failed("OnPhotonRandomJoinFailed");
			else enter(r, false);
		});
		return true;
	}

	private static void enter(Room r, bool created)
	{
		busy = insideLobby = false;
		room = r;
		PhotonServer.join(r, player);
		if (created) Engine.SendToAll("OnCreatedRoom");
		Engine.SendToAll("OnJoinedRoom");
	}

	// PUN は失敗の callback に object[] codeAndMsg を渡すが、ゲームの受け手は引数なしで書かれている
	private static void failed(string callback)
	{
		busy = false;
		Engine.SendToAll(callback);
	}

	// 退室: ネットワーク生成物を片付けて OnLeftRoom、その後ロビーに戻る
	public static bool LeaveRoom(bool becomeInactive = true)
	{
		// becomeInactive is not read here. In PUN, it decides whether the player stays in the room
		// as inactive and can rejoin later.
		if (room == null || busy) {
			Debug.Log("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		busy = true;
		Engine.Post(() => {
			leftRoom();
			Engine.Post(joinLobby);
		});
		return true;
	}

	// 部屋を離れた後の片付け (PUN の LeftRoomCleanup)
	private static void leftRoom()
	{
		PhotonServer.leave(room, player);
		room = null;
		player.ID = -1;
		busy = false;
		foreach (GameObject go in instantiated) if (go != null) Object.Destroy(go);
		instantiated.Clear();
		Engine.SendToAll("OnLeftRoom");
	}

	/// <summary>The host's disconnect: this client's network is lost. As PUN on a timeout: OnConnectionFail, then
	/// the room (OnLeftRoom) or the lobby (OnLeftLobby) is left and the state is disconnected
	/// (OnDisconnectedFromPhoton); ConnectUsingSettings connects afresh after that.</summary>
	public static void LoseConnection()
	{
		if (!connected) return;
		Engine.Post(() => {
			Engine.SendToAll("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
			connected = busy = false;
			if (room != null) leftRoom();
			if (insideLobby) {
				insideLobby = false;
				Engine.SendToAll("OnLeftLobby");
			}
			Engine.SendToAll("OnDisconnectedFromPhoton");
		});
	}

	// 部屋一覧はロビーにいる間だけ届く
	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? PhotonServer.rooms.Where(r => r.visible).ToArray() : new RoomInfo[0];
	}

	public static void LoadLevel(string levelName)
	{
		// Only this client loads the scene here. In PUN, when automaticallySyncScene is set and
		// the caller is master client, LoadLevel also makes the others in the room load it.
		SceneManager.LoadScene(levelName);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (room == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		// group is not read here, and neither is InstantiateSceneObject's group. In PUN, it is the
		// interest group that the object's updates are sent in.
		return instantiate(prefabName, position, rotation, null, player.ID, ref lastUsedViewSubId);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient) {
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return instantiate(prefabName, position, rotation, data, 0, ref lastUsedViewSubIdStatic);
	}

	// プレハブを複製し、新しい viewID と生成データの PhotonView を付け、OnPhotonInstantiate を呼ぶ
	private static GameObject instantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId, ref int lastSubId)
	{
		GameObject go = Object.Instantiate((GameObject)Resources.Load(prefabName, typeof(GameObject)), position, rotation);
		PhotonView view = go.GetComponent<PhotonView>();
		if (view == null) view = go.AddComponent<PhotonView>();
		view.viewID = allocateViewID(ownerId, ref lastSubId);
		view.instantiationData = data;
		instantiated.Add(go);
		// The info given to OnPhotonInstantiate is empty here, unlike PUN's, which carries the
		// sender, timestamp and photonView.
		PhotonMessageInfo info = new PhotonMessageInfo();
		foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>()) {
			var m = Engine.FindMethod(mb.GetType(), "OnPhotonInstantiate");
			if (m != null) Engine.Call(mb, m, new object[] { info });
		}
		return go;
	}

	// PUN と同じく viewID は 所有者 ID * 1000 + 空いている番号 (シーンの物は所有者 0)
	private static int allocateViewID(int ownerId, ref int lastSubId)
	{
		instantiated.RemoveAll(g => g == null);
		var used = new HashSet<int>(instantiated.Select(g => g.GetComponent<PhotonView>()).Where(v => v != null).Select(v => v.viewID));
		for (int i = 1; i < 1000; i++) {
			int sub = (lastSubId + i) % 1000;
			if (sub == 0 || used.Contains(ownerId * 1000 + sub)) continue;
			lastSubId = sub;
			return ownerId * 1000 + sub;
		}
		throw new Exception("AllocateViewID() failed. User " + ownerId + " is out of viewIDs. It seems all available are in use.");
	}
}
