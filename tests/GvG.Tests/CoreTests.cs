// The parts every job rests on: the battle-window clock, the hyourou cap and busyoDama floor, Photon rooms.
using System;
using NCMB;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CoreTests
{
	[Fact]
	public void TheMapCountsDownToTheNextBattleWindowAndThenToItsEnd()
	{
		GameHost.Start(enter: false);
		GvGDataStore.getInstance().InsertGvGPlayer("user0001aa", "藤吉郎", 13, 1, 1000, 80, 70, 60, null);
		// 合戦時間を 2時間後から 1時間と、今を含む時間 (0:00 から 24時間) の二通りにする
		DateTime start = DateTime.Now.AddHours(2);
		// Seconds are dropped from the start, so it lies between 1 h 59 m and 2 h ahead. At
		// 14:25:40 it is 1625, 1:59:20 away, and after the 3 seconds run the value starts "1:5".
		NCMBObject window = GameHost.SetBattleWindow(start.Hour * 100 + start.Minute, 60);
		HostSetup.Enter();
		GameHost.Run(3);
		Assert.Equal(Message.GetMessage(312), GameHost.Text("Canvas/Panel/KassenTime/Label"));
		Assert.StartsWith("1:5", GameHost.Text("Canvas/Panel/KassenTime/Value"));
		Assert.False(GvGMainTimer.getInstance().isInKassenTime());

		// A start of 0 with 1440 minutes covers the whole day, so the present is inside the
		// window.
		window[GvGKassenTime.Column.startTime] = 0;
		window[GvGKassenTime.Column.kassenMinutes] = 24 * 60;
		window.SaveAsync();
		// 合戦時間は時計が作られた時に読む
		UnityEngine.Object.Destroy(GvGMainTimer.getInstance().gameObject);
		GameHost.Run(0.2f);
		GvGController.reloadScene();
		GameHost.Run(3);
		Assert.Equal(Message.GetMessage(313), GameHost.Text("Canvas/Panel/KassenTime/Label"));
		TimeSpan left = DateTime.Now.Date.AddDays(1) - DateTime.Now;
		// At 21:30 the window ends at midnight in 2:30, so the value must start "2:". With under
		// an hour left the prefix is empty and any text passes.
		Assert.StartsWith(left.Hours > 0 ? left.Hours + ":" : "", GameHost.Text("Canvas/Panel/KassenTime/Value"));
		Assert.True(GvGMainTimer.getInstance().isInKassenTime());
	}

	[Fact]
	public void HyourouRecoversNoFurtherThanTheCapAndBusyoDamaStopsAtZero()
	{
		GameHost.Start(enter: false);
		Hyourou.set(120);
		// The last recovery time is stored 400 seconds back, which gives RestoreHyourou time to
		// add. The result must still equal Hyourou.MAX.
		PreviewLabs.PlayerPrefs.SetString(Hyourou.KEY_LASTTIME, DateTime.Now.AddSeconds(-400).ToString());
		Hyourou.RestoreHyourou();
		Assert.Equal(Hyourou.MAX, Hyourou.get());
		// Subtracting 5000 must stop at 0, both in BusyoDama.get() and in the busyoDama
		// PlayerPrefs key.
		BusyoDama.sub(5000);
		Assert.Equal(0, BusyoDama.get());
		Assert.Equal(0, PreviewLabs.PlayerPrefs.GetInt("busyoDama"));
	}

	[Fact]
	public void GvGNetworkEndsInTheChatRoom()
	{
		// 入口で接続済み: 回線が切れた後に足すと新しく接続する
		GameHost.Start();
		GameHost.Run(1);
		GameHost.Command("disconnect");
		GameHost.Run(5);
		Assert.False(PhotonNetwork.insideLobby);
		// GvGNetwork is added only after the disconnect has left the lobby. It must connect again
		// on its own and end in the room named chatroom.
		GameHost.Command("add Net GvGNetwork");
		GameHost.Run(0.5f);
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal("chatroom", PhotonNetwork.room.Name);
	}

	[Fact]
	public void GvGTestSpawnsOnItsGridOnceInARoom()
	{
		GameHost.Start(enter: false);
		Engine.BuildScene("mainStage");
		GameObject canvas = GameObject.Find("Canvas");
		// The two buttons that GvGTest drives are created by name under Canvas.
		foreach (string b in new[] { "Button1", "Button2" }) {
			GameObject g = new GameObject(b);
			g.transform.SetParent(canvas.transform, false);
			g.AddComponent<UnityEngine.UI.Button>();
		}
		GvGTest test = new GameObject("Tester").AddComponent<GvGTest>();
		GameHost.Run(0.1f);
		// Button1 is disabled 0.1 s in, and Button2 is enabled after a further 0.5 s.
		Assert.False(GameObject.Find("Canvas/Button1").GetComponent<UnityEngine.UI.Button>().enabled);
		GameHost.Run(0.5f);
		Assert.True(GameObject.Find("Canvas/Button2").GetComponent<UnityEngine.UI.Button>().enabled);
		// Even i clicks Button1 with onClickTest1 and odd i clicks Button2 with onClickTest2,
		// three clicks each in turn.
		for (int i = 0; i < 6; i++) GameHost.Click("Canvas/Button" + (i % 2 + 1), i % 2 == 0 ? "GvGTest.onClickTest1" : "GvGTest.onClickTest2");
		GameObject sixth = null;
		// The loop keeps the last gvgTest(Clone) in AllSceneObjects order. Its position must be
		// (-100, -90, 0).
		foreach (GameObject g in Engine.AllSceneObjects()) if (g.name == "gvgTest(Clone)") sixth = g;
		Assert.Equal(new Vector3(-100, -100 + 10, 0), sixth.transform.position);
	}
}
