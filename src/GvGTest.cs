/*
 * Test scene for GvG networking. Start registers 25 dummy busyo for formation 1, initialises them
 * and connects to Photon, and the two buttons stay disabled until a room is joined. Photon's
 * callbacks then join a random room, creating one named "myRoomName" when joining fails. Each
 * button click network-instantiates a prefab at the next cell of a 4 by 4 grid.
 */
using UnityEngine;

public class GvGTest : MonoBehaviour
{
    static int jinkei = 1;
    UnityEngine.UI.Button button1;
    UnityEngine.UI.Button button2;

    int posId = 0;
    float width = 50.0f;
    float height = 50.0f;
    int startX = -2;
    int startY = -2;
    int countX = 4;
    int countY = 4;
    void Start()
    {
        setButtonEnable(false);
        for (int i = 1; i <= 25; i++)
        {
            GvGGameScene.setDummyBusyoInfo(jinkei, i, 109, 87, 49, 320, 337, "TP: 20:20:21");
        }
        GvGGameScene.initDummyBusyo();
        // The connection starts here; OnJoinedLobby runs once the lobby is reached.
        PhotonNetwork.ConnectUsingSettings("v0.1test");
    }
    void setButtonEnable(bool isEnable)
    {
        var button = GameObject.Find("Canvas/Button1").GetComponent<UnityEngine.UI.Button>();
        button.enabled = isEnable;
        button = GameObject.Find("Canvas/Button2").GetComponent<UnityEngine.UI.Button>();
        button.enabled = isEnable;
    }
    void OnJoinedLobby()
    {
        Debug.Log("ロビーに入りました。");
        PhotonNetwork.JoinRandomRoom();
    }
    void OnJoinedRoom()
    {
        Debug.Log("ルームへ入室しました。");
        setButtonEnable(true);
    }

    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("ルームの入室に失敗しました。");
        PhotonNetwork.CreateRoom("myRoomName");
    }

    void Update()
    {

    }
    public void onClickTest1()
    {
        doInstantiate("gvgTestRoot", -10.0f);
    }
    public void onClickTest2()
    {
        doInstantiate("Prefabs/Player/gvgTest", 10.0f);
    }
    private void doInstantiate(string path, float offsetY)
    {
        // Cells are 100 units apart, because startX and startY of -2 multiply the width and height
        // of 50. For example, posId 5 gives x = -2 * 1 * 50 = -100 and y = -2 * 1 * 50 = -100,
        // before offsetY is added.
        float x = startX * (posId % countX) * width;
        float y = startY * (posId / countX) * height;
        PhotonNetwork.Instantiate(path, new Vector3(x, y + offsetY, 0), Quaternion.identity, 0);
        posId++;
        // After 16 placements posId wraps to 0, so later objects reuse earlier cells.
        if (posId >= countX * countY)
        {
            posId = 0;
        }
    }

}
