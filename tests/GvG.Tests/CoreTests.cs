// The parts every job rests on: the data store over NCMB, master data, resources, Photon rooms.
using System;
using System.Collections.Generic;
using System.Reflection;
using NCMB;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CoreTests
{
	// runs frames until the store's callback has come, and checks that it came on a later frame
	static T Wait<T>(Action<Action<T>> call)
	{
		int frame = Engine.FrameCount;
		bool done = false;
		T result = default(T);
		call(r => { Assert.True(Engine.FrameCount > frame, "callback on the calling frame"); result = r; done = true; });
		for (int i = 0; i < 10 && !done; i++) Engine.Step(0.1f);
		Assert.True(done, "no callback");
		return result;
	}

	[Fact]
	public void DataStoreStoresFindsPagesCountsIncrementsAndDeletes()
	{
		GameHost.Start(enter: false);
		GvGDataStore ds = GvGDataStore.getInstance();
		Assert.Null(Wait<NCMBException>(cb => ds.InsertGvGPlayer("user0009zz", "石田三成", 13, 1, 1000, 80, 70, 60, e => cb(e))));

		List<GvGPlayer> byName = Wait<List<GvGPlayer>>(cb => GvGDataStore.getGvGPlayerListAsyncFromUserName("石田三成", (e, l) => cb(l)));
		GvGPlayer me = Assert.Single(byName);
		Assert.Equal(1, me.GvGDaimyoId);

		// 1000 件ずつの読み込みを 2 件ずつにして、織田家の 3 人 + 1 人を頁送りで読む
		FieldInfo limit = typeof(GvGDataStore).GetField("MAX_QUERY_LIMIT", BindingFlags.Static | BindingFlags.NonPublic);
		limit.SetValue(null, 2);
		try {
			List<GvGPlayer> clan = Wait<List<GvGPlayer>>(cb => GvGDataStore.getPlayerListAsync(1, 0, (e, l) => cb(l)));
			Assert.Equal(4, clan.Count);
			Assert.Contains(clan, p => p.UserName == "石田三成");
		} finally {
			limit.SetValue(null, 1000);
		}

		Assert.Equal(13, Wait<int>(cb => GvGDataStore.getMyRank(0, (e, rank) => cb(rank))));
		Wait<NCMBException>(cb => GvGDataStore.addKunkou(me.ObjectId, 5, e => cb(e)));
		Wait<NCMBException>(cb => GvGDataStore.addKunkou(me.ObjectId, 5, e => cb(e)));
		me = Wait<List<GvGPlayer>>(cb => GvGDataStore.getGvGPlayerListAsyncFromUserName("石田三成", (e, l) => cb(l)))[0];
		Assert.Equal(10, me.Kunkou);
		Assert.Equal(10, me.KunkouAcm);

		GvGDataStore.InsertBouryakuAsync(me.UserId, "", GvGBouryaku.Type.Chouhou, 1, 3, 70, 5);
		List<GvGBouryaku> rows = Wait<List<GvGBouryaku>>(cb => GvGDataStore.getGvGBouryakuAsync(GvGBouryaku.Type.Chouhou, 1, 3, 5, (e, l) => cb(l)));
		Wait<NCMBException>(cb => GvGDataStore.deleteBouryakuRecordAsync(Assert.Single(rows), e => cb(e)));
		Assert.Empty(Wait<List<GvGBouryaku>>(cb => GvGDataStore.getGvGBouryakuAsync(GvGBouryaku.Type.Chouhou, 1, 3, 5, (e, l) => cb(l))));
	}

	[Fact]
	public void RankComesFromAccumulatedKunkouAndMaxHpFromTheRank()
	{
		GameHost.Start(enter: false);
		GvGPlayer p = Wait<List<GvGPlayer>>(cb => GvGDataStore.getGvGPlayerListAsyncFromUserName("織田信長", (e, l) => cb(l)))[0];
		// 500 の累計武功は 5 番目の階級 (部将) に届く
		Assert.Equal(500, p.KunkouAcm);
		Assert.Equal(5, p.RankId);
		Assert.Equal("部将", new GvGRank().getRank(p.RankId));
		Assert.Equal(p.HP + new GvGRank().getChildHp(p.HP) * 4, GvGDataStore.getPlayerMaxHp(p));
	}

	[Fact]
	public void TheMapCountsDownToTheNextBattleWindowAndThenToItsEnd()
	{
		GameHost.Start(enter: false);
		GvGDataStore.getInstance().InsertGvGPlayer("user0001aa", "藤吉郎", 13, 1, 1000, 80, 70, 60, null);
		// 合戦時間を 2時間後から 1時間と、今を含む時間 (0:00 から 24時間) の二通りにする
		DateTime start = DateTime.Now.AddHours(2);
		NCMBObject window = GameHost.SetBattleWindow(start.Hour * 100 + start.Minute, 60);
		HostSetup.Enter();
		GameHost.Run(3);
		Assert.Equal(Message.GetMessage(312), GameHost.Text("Canvas/Panel/KassenTime/Label"));
		Assert.StartsWith("1:5", GameHost.Text("Canvas/Panel/KassenTime/Value"));
		Assert.False(GvGMainTimer.getInstance().isInKassenTime());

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
		Assert.StartsWith(left.Hours > 0 ? left.Hours + ":" : "", GameHost.Text("Canvas/Panel/KassenTime/Value"));
		Assert.True(GvGMainTimer.getInstance().isInKassenTime());
	}

	[Fact]
	public void HyourouRecoversOnePer180SecondsUpToTheCap()
	{
		GameHost.Start(enter: false);
		Hyourou.set(50);
		PreviewLabs.PlayerPrefs.SetString(Hyourou.KEY_LASTTIME, DateTime.Now.AddSeconds(-400).ToString());
		float remain = Hyourou.RestoreHyourou();
		Assert.Equal(52, Hyourou.get());
		Assert.InRange(remain, 139, 141);
		Hyourou.set(120);
		Hyourou.RestoreHyourou();
		Assert.Equal(Hyourou.MAX, Hyourou.get());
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
		foreach (string b in new[] { "Button1", "Button2" }) {
			GameObject g = new GameObject(b);
			g.transform.SetParent(canvas.transform, false);
			g.AddComponent<UnityEngine.UI.Button>();
		}
		GvGTest test = new GameObject("Tester").AddComponent<GvGTest>();
		GameHost.Run(0.1f);
		Assert.False(GameObject.Find("Canvas/Button1").GetComponent<UnityEngine.UI.Button>().enabled);
		GameHost.Run(0.5f);
		Assert.True(GameObject.Find("Canvas/Button2").GetComponent<UnityEngine.UI.Button>().enabled);
		for (int i = 0; i < 6; i++) GameHost.Click("Canvas/Button" + (i % 2 + 1), i % 2 == 0 ? "GvGTest.onClickTest1" : "GvGTest.onClickTest2");
		GameObject sixth = null;
		foreach (GameObject g in Engine.AllSceneObjects()) if (g.name == "gvgTest(Clone)") sixth = g;
		Assert.Equal(new Vector3(-100, -100 + 10, 0), sixth.transform.position);
	}
}
