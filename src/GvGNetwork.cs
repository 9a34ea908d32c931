/*
 * Connects to Photon on start and, once in the lobby, joins the shared room "chatroom", creating
 * it if absent, visible and capped at 100 players. If joining fails, it tries to create that room
 * instead.
 */
using UnityEngine;

public class GvGNetwork : MonoBehaviour {

	//利用するルーム名
	static string CHAT_ROOM = "chatroom";

	// Use this for initialization
	void Start () {

		PhotonNetwork.ConnectUsingSettings(null);
	}

	private void OnJoinedLobby()
	{
		Debug.Log("ロビーに入りました。");
			
		//Chatルームが存在しなければ作成、存在すれば入る
		RoomOptions roomOptions = new RoomOptions() { isVisible = true, maxPlayers = 100 };    
		// The room name is fixed, so all clients running this meet in the same room.
		PhotonNetwork.JoinOrCreateRoom(CHAT_ROOM, roomOptions, TypedLobby.Default);

	}

	/// <summary>
	/// ルーム入室成功時に呼ばれます
	/// </summary>
	private void OnJoinedRoom()
	{
		Debug.Log("ルームへ入室しました。");
			
	}

	/// <summary>
	/// ルーム入室に失敗した際に呼ばれます
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		Debug.Log("ルームの入室に失敗しました。");
			
		// ルーム作成
		createRoom();
	}

	/// <summary>
	/// This handles a failed join on the named room and falls back to `createRoom`.
	/// </summary>
	private void OnPhotonJoinRoomFailed(){
		Debug.Log("ルームの入室に失敗しました。");

		// ルーム作成
		createRoom();
	}

	/// <summary>
	/// ルーム参加（作成）
	/// </summary>
	private void createRoom()
	{
		PhotonNetwork.CreateRoom(CHAT_ROOM);
	}
}
