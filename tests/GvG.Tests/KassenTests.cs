// 合戦 (gvgKassen): 出陣, 時間切れと結果, 国の奪取, 次の城, 退却と討死・復活, 調略と策 (伏兵・短筒), 兵のいない出陣, 部屋の出入りとマスター交代, 回線切れ.
using System;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using UnityEngine;
using Xunit;

/// <summary>
/// The "engine" collection keeps xUnit from running these tests in parallel with others in that
/// collection, which matters because every test resets the shared Engine, store path and prefs
/// through GameHost.Start.
/// </summary>
[Collection("engine")]
public class KassenTests
{
	// 徳川家 (三河) の自分 (兵を hpNow まで回復済み) と, 一日中の合戦時間. 尾張 (織田家, 三河の隣) を攻める.
	// 尾張の本丸は建っている (持ち主が内政を開いた後)
	static void Enter(int hpNow = 1200, int busyoId = 14)
	{
		// With enter false, the battle window and the seeded rows below are written before
		// HostSetup.Enter loads the map, so the map reads them on its first load.
		GameHost.Start(enter: false);
		// A window from 0 (00:00) for 24 * 60 = 1440 minutes spans the whole day, so the attack is
		// open whatever time the test runs.
		GameHost.SetBattleWindow(0, 24 * 60);
		// Province 1's castle at stage 10 with hp 500; the refusal test lowers this same row to
		// 100, and the main-castle test raises its atk and dfc to 5.
		Save("gvgShiro", null, "gvgKuniId", 1, "gvgStageId", 10, "hp", 500, "atk", 0, "dfc", 0);
		// The caller picks busyoId and hpNow: DieInBattle enters with 5 troops, the no-troops test
		// with 0, the short-gun test with busyo 16. The battle columns start cleared (kassenKuniId
		// 0, inKassen false, isDead false) so the player is in no battle yet.
		Save("gvgPlayer", null, "userId", "user0001aa", "userName", "真田源五郎", "gvgDaimyoId", 2, "gvgBusyoId", busyoId, "hp", 1200, "hpNow", hpNow,
			"atk", 90, "dfc", 80, "spd", 80, "senpouLv", 1, "sakuLv", 1, "kunkou", 0, "kunkouAcm", 0, "lastLogin", DateTime.Now,
			"kassenKuniId", 0, "inKassen", false, "isDead", false, "stagePlaceId", 0, "stageJinkeiId", 0, "betray", 0,
			"kunkouKassen", 0, "rewardFlag", false, "kassenDoumeiDaimyoId", 0, "location", 3);
		HostSetup.Enter();
		// Three seconds of frames let the map load and its store callbacks finish before a test
		// clicks a province icon.
		GameHost.Run(3);
	}

	// 国メニューの出陣
	static void Attack()
	{
		// Province icon 1 is 尾張; clicking it opens that province's GvGMenu, which needs the second
		// of frames below to appear.
		GameHost.Click("Canvas/Panel/KuniIconView/1", "GvGMenu.OnClick");
		GameHost.Run(1);
		GameObject attack = GameHost.Find("Canvas/Panel/GvGMenu(Clone)/Attack");
		// Passes when the Attack button is missing or enabled. When it is missing, the Click on
		// the next line fails instead with "no object".
		Assert.True(attack == null || attack.GetComponent<UnityEngine.UI.Button>().enabled, "not open");
		GameHost.Click("Canvas/Panel/GvGMenu(Clone)/Attack", "GvGAttackButton.OnClick");
	}

	/// <summary>
	/// Checks done before each step of simulated time and stops early once it holds; with seconds
	/// 10 and step 0.5 that is at most 20 runs of 0.5 s. The last assert turns a wait that never
	/// ends into a failure.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds, float step = 0.5f)
	{
		for (float t = 0; t < seconds && !done(); t += step) GameHost.Run(step);
		Assert.True(done(), "timed out");
	}

	/// <summary>
	/// Reads the battle timer only while gvgKassen is the active scene and otherwise reports
	/// INITIALIZE, so waits on a battle phase stay false while the map is still showing.
	/// </summary>
	static GvGTimer.PHASE Phase { get { return Engine.ActiveSceneName == "gvgKassen" ? GvGTimer.getInstance().Phase : GvGTimer.PHASE.INITIALIZE; } }

	/// <summary>
	/// kv holds alternating column names and values, so it needs an even count. The tests pass an
	/// existing row's ObjectId to change just the listed columns of that row, or null to add a row.
	/// </summary>
	static void Save(string table, string objectId, params object[] kv)
	{
		NCMBObject o = new NCMBObject(table) { ObjectId = objectId };
		for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1];
		o.SaveAsync();
	}

	/// <summary>
	/// Compares through ToString, so an int test value matches a stored long and true matches true.
	/// Rows without the key are skipped; with no key, value is unused and every row comes back.
	/// </summary>
	static NCMBObject[] Rows(string table, string key = null, object value = null)
	{
		return GameHost.Rows(table).Where(r => key == null || (r.ContainsKey(key) && r[key].ToString() == value.ToString())).ToArray();
	}

	/// <summary>
	/// Single fails the test on zero or on several matches, so a duplicated row shows up here
	/// rather than as a wrong value later.
	/// </summary>
	static NCMBObject Row(string table, string key, object value) { return Rows(table, key, value).Single(); }

	static string Id(string table, string key, object value) { return Row(table, key, value).ObjectId; }

	[Fact]
	public void AttackOpensTheBattleAgainstTheProvincesCpuDefenders()
	{
		Enter();
		// 城がまだ無い国には内政画面と同じく本丸が建つ
		new NCMBObject("gvgShiro") { ObjectId = Id("gvgShiro", "gvgKuniId", 1) }.DeleteAsync();
		Attack();
		GameHost.Run(4);
		Assert.Equal("gvgKassen", Engine.ActiveSceneName);
		Assert.Equal(10, Convert.ToInt32(Row("gvgShiro", "gvgKuniId", 1)["gvgStageId"]));
		// Hyourou drops from 100 to 90: the attack costs 10, the same 10 the refusal cases expect
		// back.
		Assert.Equal(90, Hyourou.get());
		Assert.Equal("Kassen1", PhotonNetwork.room.Name);
		// The busyo objects are named by busyo id; 1, 5 and 6 stand on the defending side, 2, 7, 8
		// and the player's own 14 on the attacking side.
		foreach (string busyo in new[] { "1", "5", "6" }) Assert.Equal("Enemy", GameObject.Find(busyo).tag);
		foreach (string busyo in new[] { "2", "7", "8", "14" }) Assert.Equal("Player", GameObject.Find(busyo).tag);
		Assert.Same(GameObject.Find("14"), GvGGameScene.getInstance().MyBusyoObject);
		// The castle's life comes from the hp 500 that Enter saved for province 1.
		Assert.Equal(500f, GameObject.Find("shiro").GetComponent<EnemyHP>().life);
		// 本丸 (清洲城) の戦場は map3: 前景は高さを変えずに横へずれる
		Assert.Equal(0f, GameObject.Find("mapFront3gvg(Clone)").transform.localPosition.y);
		Assert.True(GameHost.Logged(364, "清洲城"));
		// Right after the battle scene loads the timer is still waiting to start; three more
		// seconds are enough to reach BATTLE.
		Assert.Equal(GvGTimer.PHASE.WAIT_START, Phase);
		GameHost.Run(3);
		Assert.Equal(GvGTimer.PHASE.BATTLE, Phase);
		// Once the battle runs, the player and both listed CPUs are marked in the store as
		// fighting in province 1.
		foreach (string user in new[] { "user0001aa", "cpu01001", "cpu02001" }) {
			Assert.Equal(1, Convert.ToInt32(Row("gvgPlayer", "userId", user)["kassenKuniId"]));
			Assert.True((bool)Row("gvgPlayer", "userId", user)["inKassen"]);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AttackOpensWhenTheDefendersAlreadyHaveMoreCpusInTheBattleThanTheCap()
	{
		Enter();
		// 尾張の合戦場に織田家の CPU が上限 (12) だけ居る: 残る CPU (総大将でない 2) を外しても上限を超える
		for (int i = 0; i < 12; i++)
			Save("gvgPlayer", null, "userId", "cpu019" + (10 + i), "userName", "足軽" + i, "gvgDaimyoId", 1, "gvgBusyoId", 13, "hp", 1000, "hpNow", 1000,
				"atk", 50, "dfc", 50, "spd", 50, "senpouLv", 1, "sakuLv", 1, "kunkou", 0, "kunkouAcm", 0, "lastLogin", DateTime.Now,
				"kassenKuniId", 1, "inKassen", true, "isDead", false, "stagePlaceId", 1, "stageJinkeiId", 1, "betray", 0,
				"kunkouKassen", 0, "rewardFlag", false, "kassenDoumeiDaimyoId", 0, "location", 1);
		Attack();
		// Even with more defenders than the cap, the battle must still reach BATTLE within 10
		// seconds.
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		// 織田家は総大将の信長だけが出る
		Assert.Equal("Enemy", GameObject.Find("1").tag);
		Assert.Null(GameObject.Find("5"));
		Assert.Null(GameObject.Find("6"));
		Assert.Same(GameObject.Find("14"), GvGGameScene.getInstance().MyBusyoObject);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AttackIsRefusedOrRefundedWhenTheProvinceCannotBeFought()
	{
		Enter();
		// 建っている城がない (HP 500 未満): 335, 兵糧は戻り地図のまま
		Save("gvgShiro", Id("gvgShiro", "gvgKuniId", 1), "hp", 100);
		Attack();
		GameHost.Run(2);
		Assert.True(GameHost.Logged(335));
		// Hyourou back at 100: the 10 for the attack is returned and the scene stays on the map.
		Assert.Equal(100, Hyourou.get());
		Assert.Equal("gvgMain", Engine.ActiveSceneName);

		// 出陣の間に国の持ち主が変わった: 439, 兵糧を戻して4秒後に地図へ
		Save("gvgShiro", Id("gvgShiro", "gvgKuniId", 1), "hp", 500);
		Attack();
		// Saved after the click but before any frame runs, so the owner change lands while the
		// attack is being prepared.
		Save("gvgKuni", Id("gvgKuni", "gvgKuniId", 1), "gvgDaimyoId", 3);
		GameHost.Run(2);
		Assert.True(GameHost.Logged(439));
		Assert.Equal(100, Hyourou.get());
		// Together with the earlier 2 seconds this gives 7 seconds of frames, past the 4-second
		// wait before the map returns.
		GameHost.Run(5);
		Assert.Equal("gvgMain", Engine.ActiveSceneName);

		// 兵糧が足りない: 出陣しない
		Hyourou.set(5);
		// With 5 hyourou, below the 10 an attack costs, nothing is spent and the scene stays on
		// the map.
		Attack();
		GameHost.Run(2);
		Assert.Equal("gvgMain", Engine.ActiveSceneName);
		Assert.Equal(5, Hyourou.get());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TimeUpLosesTheAttackWritesTheBattleBackAndReturnsToTheMap()
	{
		Enter();
		// A fort (toride 4, "北砦") with hp 800 in province 1, so the result must write back a fort
		// as well as the castle.
		Save("gvgToride", null, "gvgKuniId", 1, "gvgStageId", 10, "gvgTorideId", 4, "gvgTorideName", "北砦", "hp", 800, "atk", 10, "dfc", 10);
		// The debug switch opens the battle at any time and sets 8 seconds left, so time runs out
		// inside the 20-second wait below.
		GvGMainTimer.getInstance().isDebugEnableKassenAnytime = true;
		GvGMainTimer.getInstance().debugKassenRemainSecond = 8;
		Attack();
		// 砦が戦で 123 まで減ったとする
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		// Picks out the only toride-type shiro instance among all scene objects; Single fails if
		// there is none or more than one.
		Engine.AllSceneObjects().Select(g => g.GetComponent<GvGShiroInstance>()).Single(s => s != null && s.Type == GvGShiroInstance.TYPE.Toride).GetComponent<EnemyHP>().life = 123;
		RunUntil(() => GameObject.Find("winlose") != null, 20);
		// Time-up must show message 286 on the result text mesh.
		Assert.Equal(Message.GetMessage(286), GameObject.Find("winlose").GetComponent<TextMesh>().text);
		Assert.Equal("尾張攻め 第1陣", GameHost.Text("Canvas/itemList(Clone)/stageName/stageNameValue"));
		// The troop count shown in the result list, read before the write-back, must equal hpNow
		// stored for the player.
		int life = int.Parse(GameHost.Text("Canvas/itemList(Clone)/life/lifeText"));
		GameHost.Run(1);
		// 兵力の書き戻し (城は最低500), CPUの育成 (勲功10で能力を上げる)
		Assert.Equal(life, Convert.ToInt32(Row("gvgPlayer", "userId", "user0001aa")["hpNow"]));
		Assert.Equal(500, Convert.ToInt32(Row("gvgShiro", "gvgKuniId", 1)["hp"]));
		// The fort keeps the 123 it was set to, not its saved 800.
		Assert.Equal(123, Convert.ToInt32(Row("gvgToride", "gvgKuniId", 1)["hp"]));
		Assert.Contains(Rows("gvgPlayer", "kassenKuniId", 1), r => Convert.ToInt32(r["kunkou"]) == 90);
		Assert.Equal(2, Convert.ToInt32(Rows("gvgSyncData").Single()["kassen"]));
		Assert.True(GameHost.Logged(472));
		GameHost.Run(3);
		Assert.Equal("gvgMain", Engine.ActiveSceneName);
		// The attack lost, so 尾張 still belongs to daimyo 1.
		Assert.Equal(1, Convert.ToInt32(Row("gvgKuni", "gvgKuniId", 1)["gvgDaimyoId"]));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TakingTheMainCastleGivesTheProvinceToTheAttackersClanAndEndsTheLastClan()
	{
		Enter();
		// 織田家の国は尾張だけ. 本丸は atk/dfc 付き
		Save("gvgKuni", Id("gvgKuni", "gvgKuniId", 2), "gvgDaimyoId", 2);
		Save("gvgShiro", Id("gvgShiro", "gvgKuniId", 1), "atk", 5, "dfc", 5);
		Attack();
		// Checks every 0.1 s for the result text, for up to 60 seconds.
		RunUntil(() => GameObject.Find("winlose") != null, 60, 0.1f);
		// 勝った時に残りの合戦時間が結果表示より短くても, 時間切れの結果にはならない
		GvGTimer.getInstance().remainKassenSec = 0.1f;
		GameHost.Run(1);
		Assert.Equal(string.Format(Message.GetMessage(365), "清洲城"), GameObject.Find("winlose").GetComponent<TextMesh>().text);
		RunUntil(() => Engine.ActiveSceneName == "gvgMain", 10);
		Assert.Equal(2, Convert.ToInt32(Row("gvgKuni", "gvgKuniId", 1)["gvgDaimyoId"]));
		NCMBObject castle = Row("gvgShiro", "gvgKuniId", 1);
		// The captured castle is reset to hp 500 with atk and dfc 0, though it was saved with 5
		// and 5.
		Assert.Equal(new[] { 500, 0, 0 }, new[] { Convert.ToInt32(castle["hp"]), Convert.ToInt32(castle["atk"]), Convert.ToInt32(castle["dfc"]) });
		Assert.Equal(1, Convert.ToInt32(Rows("gvgInfo").Single()["mapUpdateCounter"]));
		// The attacker's location moves to the captured province 1.
		Assert.Equal(1, Convert.ToInt32(Row("gvgPlayer", "userId", "user0001aa")["location"]));
		// The notification's dictionary holds numbers read back as long, so the expected values
		// are written 1L and 2L.
		Assert.Equal(new Dictionary<string, object> { { "kuniId", 1L }, { "daimyoId", 2L } }, Row("gvgNotification", "stringId", 420)["dictionary"]);
		// 国のなくなった織田家は滅び, 家臣は浪人に
		Assert.Single(Rows("gvgNotification", "stringId", 446));
		// No player row is left in daimyo 1, and its CPU cpu01001 now has daimyo 0.
		Assert.Empty(Rows("gvgPlayer", "gvgDaimyoId", 1));
		Assert.Equal(0, Convert.ToInt32(Row("gvgPlayer", "userId", "cpu01001")["gvgDaimyoId"]));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WinningAnOuterCastleLeadsToTheNextWaveAgainstTheMainCastle()
	{
		Enter();
		// A second castle row for province 1 at stage 9; the battle must be fought against it
		// first and against stage 10 afterwards.
		Save("gvgShiro", null, "gvgKuniId", 1, "gvgStageId", 9, "hp", 500, "atk", 0, "dfc", 0);
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.WAIT_NEXT, 60);
		Assert.Equal(9, GvGDataStore.getInstance().KassenShiro.GvGStageId);
		Assert.Equal(string.Format(Message.GetMessage(365), "那古野城"), GameObject.Find("winlose").GetComponent<TextMesh>().text);
		// Message 373 takes the remaining phase time cast to int, so fractional seconds are cut
		// off before formatting.
		Assert.Contains(string.Format(Message.GetMessage(373), (int)GvGTimer.getInstance().remainPhaseSec), GameHost.Show("Canvas"));
		// The stage 9 row is gone once it is taken.
		Assert.Empty(Rows("gvgShiro", "gvgStageId", 9));
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 40);
		Assert.Equal(10, GvGDataStore.getInstance().KassenShiro.GvGStageId);
		Assert.True(GameHost.Logged(364, "清洲城"));
		// All seven busyo objects from the first wave must be back for the next wave.
		Assert.Equal(7, new[] { "1", "5", "6", "2", "7", "8", "14" }.Count(n => GameObject.Find(n) != null));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AClanAtALowerRightCampStandsBetweenTheCentreAndTheRightOuterCamp()
	{
		Enter();
		// 同じ家の cpu02001 が既にこの合戦の6番の陣 (右の外陣から一マス内側, 下の列) にいる
		Save("gvgPlayer", Id("gvgPlayer", "userId", "cpu02001"), "kassenKuniId", 1, "inKassen", true, "stagePlaceId", 6);
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.WAIT_START, 10);
		// Every attacking busyo, the player's 14 included, must start with x between 0 and 100.
		Assert.All(new[] { "2", "7", "8", "14" }, n => Assert.InRange(GameObject.Find(n).transform.position.x, 0f, 100f));
		Assert.Empty(Engine.Errors);
	}

	// 兵の少ない自分の武将を敵の城の前へ出して討死させる
	static void DieInBattle()
	{
		// Only 5 troops, so standing at the castle kills the busyo within the 10-second wait.
		Enter(hpNow: 5);
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		// Moves the player's busyo straight onto the castle so it takes fire at once.
		GvGGameScene.getInstance().MyBusyoObject.transform.position = GameObject.Find("shiro").transform.position;
		RunUntil(() => GameObject.Find("DeadDialog(Clone)") != null, 10);
		Assert.Equal(Message.GetMessage(384), GameHost.Text("DeadDialog(Clone)/TextMessage"));
		// Death is written to the store as isDead true on the player's row.
		Assert.True((bool)Row("gvgPlayer", "userId", "user0001aa")["isDead"]);
	}

	[Fact]
	public void ADeadBusyoIsRevivedForBusyoDamaAndThePlayerLeavesTheBattle()
	{
		DieInBattle();
		GameHost.Click("DeadDialog(Clone)/RebirthButton", "GvGDeadDialog.OnClickRebirth");
		// Reviving asks to confirm with message 378 formatted with 1000.
		Assert.Equal(string.Format(Message.GetMessage(378), 1000), GameHost.Text("ConfirmDialog(Clone)/TextMessage"));
		GameHost.Click("ConfirmDialog(Clone)/YesButton", "GvGKassenConfirmDialog.OnClickYes");
		GameHost.Run(1);
		// After paying, the prefs hold 900 BusyoDama, the dead dialog is gone and the busyo is
		// back on the Player side.
		Assert.Equal(900, BusyoDama.get());
		Assert.Null(GameObject.Find("DeadDialog(Clone)"));
		Assert.Equal("Player", GvGGameScene.getInstance().MyBusyoObject.tag);
		Assert.False((bool)Row("gvgPlayer", "userId", "user0001aa")["isDead"]);

		// 退却 (377): ひとりのマスターは合戦を終え, 参戦者の合戦の記録を消して地図へ
		GameHost.Click("Canvas/GiveupBtn");
		Assert.Equal(Message.GetMessage(377), GameHost.Text("ConfirmDialog(Clone)/TextMessage"));
		GameHost.Click("ConfirmDialog(Clone)/YesButton", "GvGKassenConfirmDialog.OnClickYes");
		// Retreat logs message 401 with the player's name.
		Assert.True(GameHost.Logged(401, "真田源五郎"));
		GameHost.Run(4);
		Assert.Equal("gvgMain", Engine.ActiveSceneName);
		// After the retreat no row is left in battle or assigned to province 1, and the player's
		// troops are stored as 0.
		Assert.Empty(Rows("gvgPlayer", "inKassen", true));
		Assert.Empty(Rows("gvgPlayer", "kassenKuniId", 1));
		Assert.Equal(0, Convert.ToInt32(Row("gvgPlayer", "userId", "user0001aa")["hpNow"]));
		Assert.Equal(2, Convert.ToInt32(Rows("gvgSyncData").Single()["kassen"]));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RebirthWithoutEnoughBusyoDamaIsRefusedAndWatchingClosesTheDialog()
	{
		DieInBattle();
		// 50 BusyoDama is less than the 1000 the confirm asked for when reviving, so message 2 is
		// shown and no confirm dialog opens.
		BusyoDama.set(50);
		GameHost.Click("DeadDialog(Clone)/RebirthButton", "GvGDeadDialog.OnClickRebirth");
		Assert.True(GameHost.Logged(2));
		Assert.Null(GameObject.Find("ConfirmDialog(Clone)"));
		// Watching only closes the dialog; the scene stays in battle and no BusyoDama is spent.
		GameHost.Click("DeadDialog(Clone)/WatchButton", "GvGDeadDialog.OnClickWatch");
		GameHost.Run(0.5f);
		Assert.Null(GameObject.Find("DeadDialog(Clone)"));
		Assert.Equal(50, BusyoDama.get());
		Assert.Equal("gvgKassen", Engine.ActiveSceneName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void InBattleTheBetrayalOfferSwitchesSidesAndASakuIsPlacedWhereTouched()
	{
		Enter();
		// An offer from cpu01001 to the player, from daimyo 1 to daimyo 2, with score 100; it
		// shows up as a second slot in the battle's saku list.
		Save("gvgBouryaku", null, "userId", "cpu01001", "targetUserId", "user0001aa", "bouryakuId", (int)GvGBouryaku.Type.Chouryaku,
			"startDate", DateTime.Now, "fromGvGDaimyoId", 1, "toGvGDaimyoId", 2, "score", 100, "location", 1);
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		// 策 (伏兵): スロットを押して城の前を触ると, マスターがそこに攻撃側の伏兵3隊を出し, 伏兵は城を撃つ
		GameHost.Click("Canvas/ScrollView/Content/Slot(Clone)", "Saku.OnClick");
		// A touch at (10, 0) while the saku is armed; the three hukuhei come out at x 10 and y 0,
		// 5 and 10, stacked 5 apart from the touch point.
		GameHost.Command("touch 10 0");
		GameHost.Run(0.2f);
		GameObject[] hukuhei = Engine.AllSceneObjects().Where(g => g.name == "hukuhei").ToArray();
		Assert.Equal(new[] { new Vector3(10, 0, 0), new Vector3(10, 5, 0), new Vector3(10, 10, 0) }, hukuhei.Select(g => g.transform.position));
		Assert.All(hukuhei, g => Assert.Equal("Player", g.tag));
		GameHost.Run(0.5f);
		// Within half a second the hukuhei must have taken some of the castle's 500 life, and
		// sakuFlg is cleared again.
		Assert.True(GameObject.Find("shiro").GetComponent<EnemyHP>().life < 500f);
		Assert.False(GvGGameScene.getInstance().sakuFlg);

		// 調略 (織田家から): 寝返ると自分の武将は防衛側に
		Assert.Equal(string.Format(Message.GetMessage(330), "織田"), GameHost.Text("Canvas/ScrollView/Content/Slot(Clone)/SlotChouryaku(Clone)/sakuIconText"));
		GameHost.Click("Canvas/ScrollView/Content/Slot(Clone)/SlotChouryaku(Clone)", "GvGChouryakuButton.OnClick");
		GameHost.Run(0.2f);
		GameHost.Click("Canvas/BetrayConfirmBoard(Clone)/YesButton");
		GameHost.Run(1);
		GameObject me = GvGGameScene.getInstance().MyBusyoObject;
		// After switching, the player's busyo is on the Enemy side and carries EnemyHP like the
		// defenders.
		Assert.Equal("Enemy", me.tag);
		Assert.NotNull(me.GetComponent<EnemyHP>());
		Assert.True(GameHost.Logged(363, "真田源五郎", "織田"));
		// Both the in-memory player and the stored row move to daimyo 1, IsAttack turns false, and
		// one notification with stringId 414 is written.
		Assert.Equal(1, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId);
		Assert.False(GvGDataStore.getInstance().MyGvGPlayer.IsAttack);
		Assert.Equal(1, Convert.ToInt32(Row("gvgPlayer", "userId", "user0001aa")["gvgDaimyoId"]));
		Assert.Single(Rows("gvgNotification", "stringId", 414));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AShortGunTouchedOnAnEnemyUnitHurtsIt()
	{
		Enter(busyoId: 16);
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		EnemyHP enemy = GameObject.Find("5").GetComponent<EnemyHP>();
		// Expected damage is 100 * 100 / (100 + dfc): a unit with dfc 25 loses 10000 / 125 = 80,
		// one with dfc 100 loses 50.
		float life = enemy.getTotalLife(), damage = 100f * 100f / (100f + enemy.dfc);
		GameHost.Click("Canvas/ScrollView/Content/Slot(Clone)", "Saku.OnClick");
		// The invariant culture keeps '.' as the decimal mark in the coordinates, whatever culture
		// the tests run under.
		GameHost.Command(FormattableString.Invariant($"touch {enemy.transform.position.x} {enemy.transform.position.y}"));
		GameHost.Run(0.2f);
		// Compared to 2 decimal places.
		Assert.Equal(life - damage, enemy.getTotalLife(), 2);
		// Using the gun rewrites the nanbanItem prefs string, and the used slot is removed from
		// the list.
		Assert.Equal("2,3,0", PreviewLabs.PlayerPrefs.GetString("nanbanItem"));
		Assert.Null(GameObject.Find("Canvas/ScrollView/Content/Slot(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABusyoWithoutTroopsCannotAttack()
	{
		// With 0 troops the attack is refused with message 400; hyourou stays 100 and the scene
		// stays on the map.
		Enter(hpNow: 0);
		Attack();
		GameHost.Run(2);
		Assert.True(GameHost.Logged(400));
		Assert.Equal(100, Hyourou.get());
		Assert.Equal("gvgMain", Engine.ActiveSceneName);
	}

	[Fact]
	public void ALostConnectionInBattleGoesBackToTheMapWithTheError()
	{
		Enter();
		Attack();
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		// The host command drops the connection during the battle; message 315 follows and the
		// room is left within a second.
		GameHost.Command("disconnect");
		GameHost.Run(1);
		Assert.True(GameHost.Logged(315));
		Assert.False(PhotonNetwork.inRoom);
		// Back on the map within 6 more seconds.
		RunUntil(() => Engine.ActiveSceneName == "gvgMain", 6);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePlayerBecomesMasterWhenTheMasterLeavesAndALeavingPlayersBusyoIsRemoved()
	{
		Enter();
		// 部屋を先に作った別のクライアントがマスター: こちらは城の知らせを待つ
		PhotonPlayer master = new PhotonPlayer { NickName = "user0002bb" };
		// The room Kassen1 is made and joined by user0002bb before the player attacks, so that
		// client is master and the player is not.
		Room room = PhotonServer.create("Kassen1", new RoomOptions { maxPlayers = 100 });
		PhotonServer.join(room, master);
		Attack();
		GameHost.Run(4);
		Assert.False(PhotonNetwork.isMasterClient);
		// A client that is not master gets no castle object.
		Assert.Null(GameObject.Find("shiro"));
		// When the master leaves, the player must take over as master and the castle appears, with
		// the battle reaching BATTLE.
		PhotonServer.leave(room, master);
		RunUntil(() => Phase == GvGTimer.PHASE.BATTLE, 10);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.NotNull(GameObject.Find("shiro"));

		// 入って出た人の武将 (名前は userId) はマスターが消す
		PhotonPlayer other = new PhotonPlayer { NickName = "cpu02002" };
		PhotonServer.join(room, other);
		GameHost.Run(0.5f);
		PhotonServer.leave(room, other);
		GameHost.Run(0.5f);
		// Only busyo 7 is removed when cpu02002 leaves; 8 stays.
		Assert.Null(GameObject.Find("7"));
		Assert.NotNull(GameObject.Find("8"));
		Assert.Empty(Engine.Errors);
	}
}
