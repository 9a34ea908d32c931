// The map of gvgMain: province menu, boards, popups, alert buttons, map refresh, clear, rank-up, resume.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// In the "engine" collection, which xUnit does not run in parallel with other tests in that
/// collection.
/// </summary>
[Collection("engine")]
public class MapTests
{
	/// <summary>
	/// Paths under the map's canvas that every test clicks or reads.
	/// </summary>
	const string Panel = "Canvas/Panel";
	const string Menu = "Canvas/Panel/GvGMenu(Clone)";
	const string Skill = "Canvas/Panel/Player(Clone)/Skill";

	// 登録済みの自分 (既定は武田家) で地図に入る
	// 合戦時間は無し (合戦中はタイマーのデバッグ切替 isDebugEnableKassenAnytime で作る)
	static GvGPlayer Enter(int daimyoId = 3)
	{
		// Starts without entering, so the player's own row exists before the map first loads.
		GameHost.Start("profile.json", false);
		// Registers the player under the prefs userId with name 藤吉郎, busyo 14, daimyo from the
		// parameter and HP 1340, the figure the troop tests end on.
		GvGDataStore.getInstance().InsertGvGPlayer(PreviewLabs.PlayerPrefs.GetString("userId"), "藤吉郎", 14, daimyoId, 1340, 100, 90, 80, null);
		GameHost.SetBattleWindow(0, 0);
		HostSetup.Enter();
		GameHost.Run(4);
		// Returns the store's MyGvGPlayer reference, so a test that changes its fields changes
		// that same object.
		return GvGDataStore.getInstance().MyGvGPlayer;
	}

	static void Reload()
	{
		// Reloading the scene needs about 4 seconds of frames to finish its store reads.
		GvGController.reloadScene();
		GameHost.Run(4);
	}

	// 他家 (CPU) との外交の記録を入れて、その記録を返す
	static GvGGaikou Gaikou(GvGGaikou.Type type, int from, int to)
	{
		// The actor's userId is "cpu0" + from + "001": from 1 gives cpu01001.
		GvGDataStore.InsertGaikouAsync("cpu0" + from + "001", type, from, to);
		GvGGaikou gaikou = null;
		// The list comes back in a callback during the Run below; the last entry of that list is
		// returned.
		GvGDataStore.getInstance().getGaikouListWithToDaimyoId(type, to, (e, list) => gaikou = list.Last());
		GameHost.Run(0.2f);
		return gaikou;
	}

	static GvGPlayer[] Clan(int daimyoId)
	{
		GvGPlayer[] clan = null;
		// Ordered by KunkouAcm from highest down, so index 0 is the member with the most
		// accumulated kunkou.
		GvGDataStore.getPlayerListAsync(daimyoId, 0, (e, list) => clan = list.OrderByDescending(p => p.KunkouAcm).ToArray());
		GameHost.Run(0.2f);
		return clan;
	}

	static string[] Alerts()
	{
		// Sorting the child names keeps the assertions independent of the order in which alerts
		// are created.
		return GameHost.Find(Panel + "/RoomView/Content").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n).ToArray();
	}

	/// <summary>
	/// Reads Button.enabled, which the menu sets per province.
	/// </summary>
	static bool Enabled(string path) { return HostShell.Locate(path, true).GetComponent<Button>().enabled; }

	// 勲功を得た自分で地図に入り、個人ボードを開く
	static GvGPlayer EnterWithKunkou(int kunkou)
	{
		GvGPlayer me = Enter();
		// The store row and the returned object get the same amount, so both show it without a
		// reload.
		GvGDataStore.addKunkou(me.ObjectId, kunkou);
		me.Kunkou += kunkou;
		me.KunkouAcm += kunkou;
		OpenPlayerBoard();
		return me;
	}

	static void OpenPlayerBoard(string tab = null)
	{
		// The board's data loads over two seconds before a tab is clicked.
		GameHost.Click(Panel + "/SubButtonViewLeft/Player");
		GameHost.Run(2);
		if (tab != null) GameHost.Click(Panel + "/Player(Clone)/UpperView/" + tab);
	}

	static void OpenMenu(int kuniId)
	{
		GameHost.Click(Panel + "/KuniIconView/" + kuniId);
		GameHost.Run(1);
	}

	[Fact]
	public void MoveTakesThePlayerToAnOwnProvince()
	{
		GvGPlayer me = Enter();
		// Picks 5 or 6, whichever is not the current location; both belong to 武田家.
		int to = me.Location == 5 ? 6 : 5;
		OpenMenu(to);
		Assert.Equal("武田家", GameHost.Text(Menu + "/DaimyoName/Value"));
		GameHost.Click(Menu + "/Move");
		GameHost.Run(1);

		Assert.Equal(to, GameHost.Player(me.UserId).Location);
		Assert.NotNull(GameHost.Find(Panel + "/KuniIconView/" + to + "/BusyoUnit"));
		// 11 - to gives the other of the pair (5 gives 6, 6 gives 5), whose icon must have no unit
		// left after the move.
		Assert.Equal(0, GameHost.Find(Panel + "/KuniIconView/" + (11 - to)).transform.childCount);
		Assert.Equal(KuniInfo.GetKuniName(to), GameHost.Text(Panel + "/Header/Location/Value"));
		Assert.Null(GameHost.Find(Menu));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MenuButtonsFollowOwnerLocationAndClan()
	{
		GvGPlayer me = Enter();
		OpenMenu(me.Location);
		// In the player's own current province, Move, Gaikou and Attack are all disabled, but the
		// clan's troop count is shown.
		Assert.False(Enabled(Menu + "/Move"));
		Assert.False(Enabled(Menu + "/Gaikou"));
		Assert.False(Enabled(Menu + "/Attack"));
		Assert.NotEqual("", GameHost.Text(Menu + "/BusyoNoValue"));
		GameHost.Click(Panel + "/TouchBack(Clone)", "CloseBoard.onClick");
		GameHost.Run(0.2f);
		Assert.Null(GameHost.Find(Menu));

		// 隣でない他家の国 (織田の尾張): 内政・移動・攻撃なし、兵力は見えない。隣の国 (北条の相模) は攻められる
		OpenMenu(1);
		Assert.False(Enabled(Menu + "/Naisei"));
		Assert.False(Enabled(Menu + "/Move"));
		Assert.False(Enabled(Menu + "/Attack"));
		// The null-conditional and ?? make a missing label count as empty text.
		Assert.Equal("", GameHost.Find(Menu + "/BusyoNoValue")?.GetComponent<Text>().text ?? "");
		GameHost.Click(Panel + "/TouchBack(Clone)", "CloseBoard.onClick");
		OpenMenu(7);
		Assert.True(Enabled(Menu + "/Attack"));

		// 浪人: 今いる国では仕官、他の国へは移動だけ
		me = Enter(0);
		OpenMenu(me.Location);
		Assert.NotNull(GameHost.Find(Menu + "/Join"));
		Assert.Null(GameHost.Find(Menu + "/Move"));
		Assert.Null(GameHost.Find(Menu + "/Attack"));
		// Location % 8 + 1 steps to the next province and wraps 8 to 1, so other is never the
		// current location.
		int other = me.Location % 8 + 1;
		GameHost.Click(Panel + "/TouchBack(Clone)", "CloseBoard.onClick");
		OpenMenu(other);
		Assert.True(GameHost.Find(Menu + "/Move").GetComponent<GvGMenuMove>().locationTo == other);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MoveThatTheServerRefusesShowsTheError()
	{
		GvGPlayer me = Enter();
		int to = me.Location == 5 ? 6 : 5;
		OpenMenu(to);
		// An ObjectId with no row makes the server refuse the move; the menu stays open and the
		// popup closes within two more seconds.
		me.ObjectId = "gone";
		GameHost.Click(Menu + "/Move");
		GameHost.Run(0.5f);
		Assert.True(GameHost.Logged(335));
		Assert.NotNull(GameHost.Find(Menu));
		Assert.NotNull(GameHost.Find(Panel + "/Message(Clone)"));
		GameHost.Run(2);
		Assert.Null(GameHost.Find(Panel + "/Message(Clone)"));
	}

	[Fact]
	public void RoninJoinsTheClanOfTheProvinceAndResignsAgain()
	{
		GvGPlayer me = Enter(0);
		// The ronin joins the clan that owns the province he stands in.
		int daimyoId = GvGDataStore.getInstance().getDaimyoIdByKuniId(me.Location);
		OpenMenu(me.Location);
		GameHost.Click(Menu + "/Join");
		GameHost.Run(5);
		me = GvGDataStore.getInstance().MyGvGPlayer;
		Assert.Equal(daimyoId, me.GvGDaimyoId);
		Assert.Equal(Daimyo.getClanName(daimyoId) + "家", GameHost.Text(Panel + "/Header/Daimyo/Value"));

		// 出奔すると元の家で始めた交渉は消える
		GvGDataStore.InsertGaikouAsync(me.UserId, GvGGaikou.Type.Kousyou, daimyoId, daimyoId % 4 + 1);
		OpenPlayerBoard("HR");
		GameHost.Click(Panel + "/Player(Clone)/HR/ScrollView/Content/Resign");
		GameHost.Run(5);
		Assert.Equal(0, GameHost.Player(me.UserId).GvGDaimyoId);
		// Starts at -1, so a callback that never runs fails the count check.
		int talks = -1;
		GvGDataStore.getInstance().getGvGGaikouList(daimyoId, GvGGaikou.Type.Kousyou, (e, list) => talks = list.Count);
		GameHost.Run(0.2f);
		Assert.Equal(0, talks);
		// After resigning, the header shows message 307 in place of a clan name.
		Assert.Equal(Message.GetMessage(307), GameHost.Text(Panel + "/Header/Daimyo/Value"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChangeOfGeneralCosts500BusyoDamaAndTellsTheClan()
	{
		GvGPlayer me = Enter();
		OpenPlayerBoard("HR");
		GameHost.Click(Panel + "/Player(Clone)/HR/ScrollView/Content/Change");
		GameHost.Run(0.5f);
		const string Select = Panel + "/FirstGvGBoardBusyoSelect(Clone)";
		GameHost.Click(Select + "/ScrollView/Content/BusyoSlot[0]", "GvGStart.OnClick");
		// The busyo id is read from the first slot so the later checks don't depend on which busyo
		// that is.
		int busyoId = GameHost.Find(Select + "/ScrollView/Content/BusyoSlot[0]").GetComponent<GvGStart>().busyoId;
		GameHost.Click(Select + "/BusyoSelect", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(string.Format(Message.GetMessage(424), me.UserName, new BusyoInfoGet().getName(busyoId, 1)), GameHost.Show("Canvas/ChatWindow"));
		GameHost.Run(5);

		Assert.Equal(busyoId, GvGDataStore.getInstance().MyGvGPlayer.GvGBusyoId);
		// 500 BusyoDama left after the change.
		Assert.Equal(500, BusyoDama.get());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void KunkouRaisesOwnStats()
	{
		GvGPlayer me = EnterWithKunkou(30);
		// Two HP raises and one ATK raise cost 30 kunkou in all; the saved player goes from 1340
		// HP and 100 ATK to 1360 and 101, with 0 kunkou left.
		GameHost.Click(Skill + "/HpAdd/HpAdd");
		GameHost.Click(Skill + "/HpAdd/HpAdd");
		GameHost.Click(Skill + "/AtkAdd/AtkAdd");
		Assert.Equal("-30", GameHost.Text(Skill + "/Minus"));
		GameHost.Click(Skill + "/Confirm");
		GameHost.Run(0.5f);

		GvGPlayer saved = GameHost.Player(me.UserId);
		Assert.Equal((1360, 101, 0), (saved.HP, saved.ATK, saved.Kunkou));
		Assert.True(GameHost.Logged(296));
		Assert.Null(GameHost.Find(Panel + "/Player(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StatRaiseRefusesNothingTooLittleKunkouAndTheCap()
	{
		GvGPlayer me = EnterWithKunkou(10);
		// Confirming with nothing chosen logs 290; SPD with 10 kunkou is refused with 293, and DFC
		// at the slider's maximum with 291.
		GameHost.Click(Skill + "/Confirm");
		Assert.True(GameHost.Logged(290));
		GameHost.Click(Skill + "/SpdAdd/SpdAdd");
		Assert.True(GameHost.Logged(293));
		GameHost.Find(Skill + "/DfcSlider").GetComponent<Slider>().value = GameHost.Find(Skill + "/DfcSlider").GetComponent<Slider>().maxValue;
		GameHost.Click(Skill + "/DfcAdd/DfcAdd");
		Assert.True(GameHost.Logged(291));
		// None of the refusals spends kunkou; all 10 remain.
		Assert.Equal(10, GameHost.Player(me.UserId).Kunkou);
	}

	[Fact]
	public void TroopsComeBackForHyourou()
	{
		GvGPlayer me = Enter();
		// Troops at 340 of 1340, so 1000 are missing.
		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		Assert.Equal("340", GameHost.Text(Panel + "/Header/HP/Value"));
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		GameHost.Run(0.2f);
		// Restoring the 1000 costs 75 hyourou, taking 100 down to the 25 checked at the end.
		Assert.Equal("-75", GameHost.Text(Panel + "/HpAddConfirm(Clone)/minus"));
		// サーバに書けないときは通信エラー: 兵も兵糧もそのままで, 確認は開いたまま
		NCMB.NCMBStore.Offline = (c, op) => c == "gvgPlayer" && op == "save";
		GameHost.Click(Panel + "/HpAddConfirm(Clone)/ConfirmYes");
		GameHost.Run(0.5f);
		Assert.True(GameHost.Logged(113));
		Assert.False(GameHost.Logged(295));
		Assert.Equal((100, "340"), (Hyourou.get(), GameHost.Text(Panel + "/Header/HP/Value")));
		NCMB.NCMBStore.Offline = null;
		GameHost.Click(Panel + "/HpAddConfirm(Clone)/ConfirmYes");
		GameHost.Run(0.5f);

		Assert.Equal(1340, GameHost.Player(me.UserId).HPNow);
		Assert.Equal(25, Hyourou.get());
		Assert.Equal("1340", GameHost.Text(Panel + "/Header/HP/Value"));
		Assert.True(GameHost.Logged(295));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TroopRestoreNeedsMissingTroopsAndPaysWithBusyoDamaWhenHyourouIsShort()
	{
		GvGPlayer me = Enter();
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		// At full troops the button only logs 292.
		Assert.True(GameHost.Logged(292));

		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		// With 10 hyourou, short of the 75 needed, the confirm shows message 294 and charges
		// BusyoDama instead: 1000 - 75 = 925, hyourou stays 10.
		Hyourou.set(10);
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		GameHost.Run(0.2f);
		Assert.Equal(Message.GetMessage(294), GameHost.Text(Panel + "/HpAddConfirm(Clone)/Text"));
		GameHost.Click(Panel + "/HpAddConfirm(Clone)/ConfirmYes");
		GameHost.Run(0.5f);
		Assert.Equal((925, 10), (BusyoDama.get(), Hyourou.get()));

		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		// With 0 BusyoDama as well, message 66 is shown and no confirm opens.
		BusyoDama.set(0);
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		Assert.True(GameHost.Logged(66));
		Assert.Null(GameHost.Find(Panel + "/HpAddConfirm(Clone)"));
	}

	[Fact]
	public void ClanBoardListsTheMembersAndOpensACard()
	{
		Enter();
		GameHost.Click(Panel + "/SubButtonViewLeft/Daimyo");
		GameHost.Run(0.5f);
		const string Board = Panel + "/Daimyo(Clone)";
		// The clan has 4 members: 武田信玄 first and 藤吉郎 fourth; the first slot's Location is hidden.
		Assert.Equal("4", GameHost.Text(Board + "/BusyoNo/Value"));
		Assert.Equal("武田信玄", GameHost.Text(Board + "/ScrollView/Content/PlayerSlot(Clone)[0]/Name"));
		Assert.Equal("藤吉郎", GameHost.Text(Board + "/ScrollView/Content/PlayerSlot(Clone)[3]/Name"));
		Assert.False(GameHost.Find(Board + "/ScrollView/Content/PlayerSlot(Clone)[0]/Location").activeSelf);

		GameHost.Click(Board + "/ScrollView/Content/PlayerSlot(Clone)[0]");
		const string Card = Panel + "/GvGPlayerBoard(Clone)";
		Assert.Equal("武田信玄", GameHost.Text(Card + "/Name"));
		Assert.NotEqual("", GameHost.Text(Card + "/SenpouExp/SenpouExpValue"));
		// The card and the board each close through their own control.
		GameHost.Click(Panel + "/TouchBackForOne(Clone)");
		GameHost.Click(Board + "/Close");
		GameHost.Run(0.2f);
		Assert.Null(GameHost.Find(Card));
		Assert.Null(GameHost.Find(Board));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CovertAndDiplomacyBoardsNeedAClan()
	{
		Enter(0);
		// As a ronin, both boards are refused: message 356, and neither board opens.
		GameHost.Click(Panel + "/SubButtonViewLeft/Bouryaku");
		Assert.True(GameHost.Logged(356));
		GameHost.Click(Panel + "/SubButtonViewLeft/Gaikou");
		GameHost.Run(0.5f);
		Assert.Null(GameHost.Find(Panel + "/Bouryaku(Clone)"));
		Assert.Null(GameHost.Find(Panel + "/Gaikou(Clone)"));

		// The second Enter starts afresh and clears the log, so the last check sees only what
		// happened after it.
		Enter();
		GameHost.Click(Panel + "/SubButtonViewLeft/Bouryaku");
		GameHost.Click(Panel + "/SubButtonViewLeft/Gaikou");
		GameHost.Run(0.5f);
		Assert.NotNull(GameHost.Find(Panel + "/Bouryaku(Clone)"));
		Assert.NotNull(GameHost.Find(Panel + "/Gaikou(Clone)"));
		Assert.False(GameHost.Logged(356));
	}

	[Fact]
	public void InfoPopupsShowRanksRewardsAndExpHelp()
	{
		Enter();
		// The exp-rank popup is up on entry and closes at a touch.
		GameHost.Click(Panel + "/GvGExpRankPopup(Clone)");
		GameHost.Run(0.1f);
		Assert.Null(GameHost.Find(Panel + "/GvGExpRankPopup(Clone)"));

		GameHost.Click(Panel + "/Header/Rank/RankPopup");
		const string Board = Panel + "/RankScrollBoard(Clone)";
		// The first rank slot is 足軽 and is not drawn opaque black, while the tenth is.
		Assert.Equal("足軽", GameHost.Text(Board + "/ScrollView/Content/RankSlot(Clone)[0]/rank"));
		Assert.NotEqual(new Color(0f, 0f, 0f, 1f), GameHost.Find(Board + "/ScrollView/Content/RankSlot(Clone)[0]").GetComponent<Image>().color);
		Assert.Equal(new Color(0f, 0f, 0f, 1f), GameHost.Find(Board + "/ScrollView/Content/RankSlot(Clone)[9]").GetComponent<Image>().color);
		GameHost.Click(Panel + "/TouchBackForOne(Clone)");
		GameHost.Run(0.2f);
		Assert.Null(GameHost.Find(Board));

		OpenPlayerBoard();
		GameHost.Click(Panel + "/Player(Clone)/Rank/RewardPopup", "GvGPopup.OnClick");
		GameHost.Run(0.5f);
		Assert.Equal("報酬", GameHost.Text(Board + "/TitleName"));
		// The reward board lists five place bands, and the 51-100 band's item shows message 181.
		Assert.Equal(new[] { "1", "2-3", "4-10", "11-50", "51-100" }, GameHost.Find(Board + "/ScrollView/Content").transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(Message.GetMessage(181), GameHost.Text(Board + "/ScrollView/Content/51-100/Scroll View/Viewport/Content/Syokaijyo(Clone)/Rank"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DiplomacyBoardShowsNegotiationTimeAndAllianceVotes()
	{
		GvGPlayer me = Enter();
		// A Kousyou from clan 1 and a Doumei proposal from clan 4, both aimed at clan 3, with the
		// player voting for the alliance.
		Gaikou(GvGGaikou.Type.Kousyou, 1, 3);
		GvGGaikou proposal = Gaikou(GvGGaikou.Type.Doumei, 4, 3);
		GvGDataStore.InsertGvGVoteAsync(GvGVote.VoteType.Doumei, (int)GvGGaikou.Type.Doumei, proposal.ObjectId, me, true, null);
		GameHost.Click(Panel + "/SubButtonViewLeft/Gaikou");
		GameHost.Run(0.5f);
		GameHost.Click(Panel + "/Gaikou(Clone)/KuniIconView/1");
		Assert.Contains("交渉残時間 : ", GameHost.Show(Panel));

		GameHost.Click(Panel + "/Gaikou(Clone)/UpperView/DoumeiTab", "GvGMenuGaikou.OnClick");
		GameHost.Click(Panel + "/Gaikou(Clone)/KuniIconView/SubDoumeiSlot[0]");
		GameHost.Run(0.5f);
		// The alliance slot's vote list has title 467 and lists the player.
		Assert.Equal(Message.GetMessage(467), GameHost.Text(Panel + "/PlayerList(Clone)/Title"));
		Assert.Equal("藤吉郎", GameHost.Text(Panel + "/PlayerList(Clone)/ScrollView/Content/PlayerSlotTsuihou(Clone)/Name"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AllianceCountsDownAndShowsItsBreakVotes()
	{
		GvGPlayer me = Enter();
		GvGGaikou alliance = Gaikou(GvGGaikou.Type.Doumei, 4, 3);
		// Accepts the alliance, then a Doumeihaki from 3 to 4 that the player votes against.
		GvGDoumeiConfirm.Vote(alliance, me, true);
		GameHost.Run(1);
		GvGGaikou haki = Gaikou(GvGGaikou.Type.Doumeihaki, 3, 4);
		GvGDataStore.InsertGvGVoteAsync(GvGVote.VoteType.Doumeihaki, (int)GvGGaikou.Type.Doumeihaki, haki.ObjectId, me, false, null);

		OpenMenu(7);
		CountdownTimer timer = GameHost.Find(Menu + "/DoumeiTimer(Clone)/Text").GetComponent<CountdownTimer>();
		double left = timer.timer;
		GameHost.Run(2);
		// The counter falls by about 2 in 2 seconds; the range allows for frame steps.
		Assert.InRange(left - timer.timer, 1.5, 2.5);
		// Shown as hours:mm:ss, with the hours unbounded in digits.
		Assert.Matches(@"^\d+:\d\d:\d\d$", GameHost.Text(Menu + "/DoumeiTimer(Clone)/Text"));
		GameHost.Click(Panel + "/TouchBack(Clone)", "CloseBoard.onClick");

		GameHost.Click(Panel + "/SubButtonViewLeft/Gaikou");
		GameHost.Run(0.5f);
		GameHost.Click(Panel + "/Gaikou(Clone)/UpperView/DoumeiTab", "GvGMenuGaikou.OnClick");
		GameHost.Click(Panel + "/Gaikou(Clone)/KuniIconView/7");
		GameHost.Run(0.5f);
		Assert.Contains("同盟残時間 : ", GameHost.Show(Panel));
		Assert.Equal(Message.GetMessage(468), GameHost.Text(Panel + "/PlayerList(Clone)/Title"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EspionagePreviewShowsOnlyScoutedProvinces()
	{
		GvGPlayer me = Enter();
		// One Chouhou record from the player toward province 1, so only 尾張 counts as scouted.
		GvGDataStore.InsertBouryakuAsync(me.UserId, "", GvGBouryaku.Type.Chouhou, 3, 1, me.DFC, 1);
		GameHost.Click(Panel + "/SubButtonViewLeft/Bouryaku");
		GameHost.Run(0.5f);
		const string Map = Panel + "/Bouryaku(Clone)/Cyouhou/KuniIconView/";
		const string Dtl = Panel + "/Bouryaku(Clone)/Cyouhou/CyouhouDtlBoard(Clone)";
		GameHost.Click(Map + "7");
		// Unscouted 7 shows "?" with the detail slot disabled, and its icon gets exactly one
		// ImageBlinker.
		Assert.Equal("?", GameHost.Text(Dtl + "/HPValue"));
		Assert.False(Enabled(Dtl + "/SubCyouhouSlot"));
		Assert.Single(GameHost.Find(Map + "7").GetComponents<ImageBlinker>());

		GameHost.Click(Map + "1");
		// Scouted 1 shows its figures, 2 busyo and 650 kunkou, and the slot is enabled; the
		// blinker on 7 is gone within 0.1 s.
		Assert.Equal("2", GameHost.Text(Dtl + "/BusyoNoValue"));
		Assert.Equal("650", GameHost.Text(Dtl + "/KunkouValue"));
		Assert.True(Enabled(Dtl + "/SubCyouhouSlot"));
		GameHost.Run(0.1f);
		Assert.Empty(GameHost.Find(Map + "7").GetComponents<ImageBlinker>());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AlertButtonsShowOffersAndVotesOutsideBattleHours()
	{
		GvGPlayer me = Enter();
		// Two Chouryaku offers (one to the player, one from him), a Tsuihou vote, a Doumei and a
		// Doumeihaki.
		GvGDataStore.InsertBouryakuAsync("cpu01001", me.UserId, GvGBouryaku.Type.Chouryaku, 1, 3, 100);
		GvGDataStore.InsertBouryakuAsync(me.UserId, "cpu01002", GvGBouryaku.Type.Chouryaku, 3, 1, 50);
		GvGDataStore.InsertBouryakuAsync("cpu01001", me.UserId, GvGBouryaku.Type.Tsuihou, 1, 3, 92);
		Gaikou(GvGGaikou.Type.Doumei, 4, 3);
		GvGDataStore.InsertGaikouAsync("cpu03001", GvGGaikou.Type.Doumeihaki, 3, 2, 500);
		GameHost.Run(3);
		Assert.Equal(new[] { "chouryaku_from", "chouryaku_to", "doumei", "doumeihaki", "tsuihou" }, Alerts());
		string alerts = GameHost.Show(Panel + "/RoomView");
		Assert.Contains(string.Format(Message.GetMessage(330), "織田"), alerts);
		Assert.Contains(string.Format(Message.GetMessage(348), "藤吉郎"), alerts);
		Assert.Contains(string.Format(Message.GetMessage(355), "北条"), alerts);

		// 合戦の間は同盟と追放の投票を出さない
		GvGMainTimer.getInstance().isDebugEnableKassenAnytime = true;
		GameHost.Run(1.5f);
		Assert.Equal(new[] { "chouryaku_from", "chouryaku_to", "doumeihaki" }, Alerts());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFailedLookupOfTheExpelledPlayerDoesNotStopLaterExpulsionAlerts()
	{
		GvGPlayer me = Enter();
		// Player-table finds fail, so the lookup of the first expelled player fails and no alert
		// appears.
		NCMB.NCMBStore.Offline = (c, op) => c == GvGPlayer.Table && op == "find";
		GvGDataStore.InsertBouryakuAsync("cpu01001", me.UserId, GvGBouryaku.Type.Tsuihou, 1, 3, 92);
		GameHost.Run(3);
		Assert.Empty(Alerts());
		NCMB.NCMBStore.Offline = null;
		GvGDataStore.InsertBouryakuAsync("cpu01002", me.UserId, GvGBouryaku.Type.Tsuihou, 1, 3, 92);
		GameHost.Run(3);
		// Distinct because both Tsuihou records may raise an alert; only tsuihou alerts are
		// expected.
		Assert.Equal(new[] { "tsuihou" }, Alerts().Distinct());
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Runs once with no extra room and once with an unrelated room "chatroom" listed beside the
	/// battle room.
	/// </summary>
	[Theory]
	[InlineData(null)]
	[InlineData("chatroom")]	// 国idで終わらない部屋 (GvGNetwork の部屋) が並んでいても
	public void BattleAlertComesWithItsRoomAndGoesAfterBattleHours(string otherRoom)
	{
		Enter();
		GvGPlayer[] oda = Clan(1);
		// Puts 織田家's top member into a battle at province 5 and opens battle hours.
		GvGDataStore.getInstance().updateKassenInfo(oda[0].ObjectId, 5, 0, 0, 0);
		GvGDataStore.getInstance().updateInKassen(oda[0].ObjectId, true);
		GvGMainTimer.getInstance().isDebugEnableKassenAnytime = true;
		if (otherRoom != null) PhotonServer.join(PhotonServer.create(otherRoom, new RoomOptions()), new PhotonPlayer());
		// The battle room for province 5; the broadcast makes the map read the room list at once.
		PhotonServer.join(PhotonServer.create(GvGGameScene.getKassenRoomName(false, 5), new RoomOptions()), new PhotonPlayer());
		Engine.Broadcast("OnReceivedRoomListUpdate");
		GameHost.Run(1);
		Assert.Equal(new[] { "kassen_defence" }, Alerts());
		// The defence alert shows message 297 with 1, and message 448 names 甲斐.
		Assert.Equal(string.Format(Message.GetMessage(297), 1), GameHost.Text(Panel + "/RoomView/Content/kassen_defence/Join"));
		Assert.True(GameHost.Logged(448, "甲斐"));
		Assert.NotNull(GameHost.Find(Panel + "/KuniIconView/5/KassenAnim"));

		GvGMainTimer.getInstance().isDebugEnableKassenAnytime = false;
		// Leaving battle hours removes the alert within 1.5 seconds.
		GameHost.Run(1.5f);
		Assert.Empty(Alerts());
		// 80 seconds in 1-second frames, after which cpu01001 is stored with battle province 0.
		GameHost.Run(80, 1);
		Assert.Equal(0, GameHost.Player("cpu01001").KassenKuniId);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HeartbeatKeepsTheLoginFresh()
	{
		GvGPlayer me = Enter();
		NCMB.NCMBObject row = new NCMB.NCMBObject(GvGPlayer.Table) { ObjectId = me.ObjectId };
		// A fixed day older than now; 590 seconds of frames must leave it untouched.
		row[GvGPlayer.Column.lastLogin] = new System.DateTime(2026, 12, 1);
		row.SaveAsync();
		GameHost.Run(590, 1);
		Assert.Equal(new System.DateTime(2026, 12, 1), GameHost.Player(me.UserId).LastLogin.Date);
		// After 15 more seconds (605 in all), lastLogin must be within the last minute.
		GameHost.Run(15, 1);
		Assert.True(GameHost.Player(me.UserId).LastLogin > System.DateTime.Now.AddMinutes(-1));
	}

	[Fact]
	public void ConquestRefreshesTheMap()
	{
		Enter();
		// Clan 3 takes 尾張, then the map counter bump makes the map refresh within 5.5 seconds and
		// log 439.
		GvGDataStore.getInstance().addKuniToDaimyo(3, 1);
		GameHost.Run(0.5f);
		GvGDataStore.incrementGvGInfoMapCounter(null);
		GameHost.Run(5.5f);
		Assert.True(GameHost.Logged(439));
		GvGMenu owari = GameHost.Find(Panel + "/KuniIconView/1").GetComponent<GvGMenu>();
		// The 尾張 icon now names clan 3 as its own, and the map region takes clan 3's colour.
		Assert.Equal((3, true), (owari.gvgDaimyoId, owari.gvgMyKuniFlg));
		Daimyo daimyo = new Daimyo();
		Assert.Equal(new Color(daimyo.getColorR(3) / 255, daimyo.getColorG(3) / 255, daimyo.getColorB(3) / 255, 1f), GameHost.Find(Panel + "/KuniMap/1").GetComponent<Image>().color);
		Assert.NotNull(GameHost.Find(Panel + "/NotificationBoard(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AClanThatLosesItsLastProvinceLeavesItsPlayersOutOfBattle()
	{
		GvGPlayer me = Enter();
		// 北条家 (駿河 7・相模 8) の家臣が相模の合戦に残っている
		NCMB.NCMBObject row = GameHost.Rows(GvGPlayer.Table).Single(r => (string)r["userId"] == "cpu04002");
		row[GvGPlayer.Column.kassenKuniId] = 8;
		row[GvGPlayer.Column.inKassen] = true;
		row[GvGPlayer.Column.stagePlaceId] = 2;
		row.SaveAsync();
		// Taking 7 and then 8 leaves 北条家 with no province.
		foreach (int kuni in new[] { 7, 8 }) {
			GvGDataStore.getInstance().addKuniToDaimyo(3, kuni);
			GameHost.Run(1);
		}
		row = GameHost.Rows(GvGPlayer.Table).Single(r => (string)r["userId"] == "cpu04002");
		// Its row comes back with daimyo, battle province and place 0 and inKassen false, read as
		// long and bool.
		Assert.Equal((0L, 0L, false, 0L), ((long)row["gvgDaimyoId"], (long)row["kassenKuniId"], (bool)row["inKassen"], (long)row["stagePlaceId"]));
		Assert.Equal(3, GameHost.Player(me.UserId).GvGDaimyoId);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ConquestReloadsTheMapWhenAProvinceMenuIsOpen()
	{
		Enter();
		GvGDataStore store = GvGDataStore.getInstance();
		OpenMenu(5);
		store.addKuniToDaimyo(4, 1);
		GameHost.Run(0.5f);
		GvGDataStore.incrementGvGInfoMapCounter(null);
		GameHost.Run(10);
		// A new data store instance shows the scene reloaded, closing the open menu; 4 seconds
		// later 尾張 belongs to clan 4.
		Assert.NotSame(store, GvGDataStore.getInstance());
		Assert.Null(GameHost.Find(Menu));
		GameHost.Run(4);
		Assert.Equal(4, GameHost.Find(Panel + "/KuniIconView/1").GetComponent<GvGMenu>().gvgDaimyoId);
	}

	[Fact]
	public void LastConquestShowsTheUnificationBoard()
	{
		Enter();
		// With these six and its own 5 and 6, clan 3 holds all 8 provinces.
		foreach (int kuni in new[] { 1, 2, 3, 4, 7, 8 }) {
			GvGDataStore.getInstance().addKuniToDaimyo(3, kuni);
			GameHost.Run(1);
		}
		GvGDataStore.incrementGvGInfoMapCounter(null);
		GameHost.Run(6);
		const string Pop = Panel + "/KakejikuPop(Clone)";
		Assert.StartsWith("武田家が天下を統一しました。", GameHost.Text(Pop + "/ExpValue"));
		Assert.True(GvGDataStore.getInstance().GvGInfo.IsClear);
		// After the clear the province icons are disabled and the alert view is hidden; the popup
		// closes 11 seconds after its button.
		Assert.False(GameHost.Find(Panel + "/KuniIconView/1").GetComponent<Button>().enabled);
		Assert.False(GameHost.Find(Panel + "/RoomView").activeSelf);
		GameHost.Click(Pop + "/Button");
		Assert.True(GameHost.Find(Panel + "/particle(Clone)").activeSelf);
		GameHost.Run(11);
		Assert.Null(GameHost.Find(Pop));

		OpenPlayerBoard();
		// After the clear the player board hides the HR tab.
		Assert.False(GameHost.Find(Panel + "/Player(Clone)/UpperView/HR").activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RankUpTellsThePlayerAndFillsTheGrownTroops()
	{
		GvGPlayer me = Enter();
		// 60 kunkou is enough for 足軽組頭; troops grow to 1410 (1340 + 70) and are stored full.
		GvGDataStore.addKunkou(me.ObjectId, 60);
		Reload();
		Assert.True(GameHost.Logged(405, "足軽組頭"));
		Assert.Equal("1410", GameHost.Text(Panel + "/Header/HP/Value"));
		Assert.Equal(1410, GameHost.Player(me.UserId).HPNow);

		// Clearing the log and reloading shows that the rank-up notice is not repeated.
		GameHost.Log.Clear();
		Reload();
		Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("階級が"));
	}

	[Fact]
	public void ResumeReloadsTheMapAndALostConnectionLeavesGvG()
	{
		Enter();
		GvGDataStore store = GvGDataStore.getInstance();
		// Pausing and resuming reloads the map, giving a new data store instance.
		GameHost.Command("pause on");
		GameHost.Run(0.1f);
		GameHost.Command("pause off");
		GameHost.Run(4);
		Assert.NotSame(store, GvGDataStore.getInstance());
		Assert.Equal("藤吉郎", GameHost.Text(Panel + "/Header/Name/Value"));

		// A lost connection on the map logs 471 and returns to mainStage within 4 seconds.
		GameHost.Command("disconnect");
		GameHost.Run(1);
		Assert.True(GameHost.Logged(471));
		GameHost.Run(4);
		Assert.Equal("mainStage", Engine.ActiveSceneName);
	}

	[Fact]
	public void PlayerBoardRanksTheTop100WithSharedPlaces()
	{
		EnterWithKunkou(150);
		const string Rank = Panel + "/Player(Clone)/Rank";
		string[] places = GameHost.Find(Rank + "/ScrollView/Viewport/Content").transform.Cast<Transform>().Select(t => t.Find("Rank").GetComponent<Text>().text).ToArray();
		// Tied players share the place of the first of them: four at 1, the fifth gets 5, the
		// ninth 9; 13 rows in all, with the player at 9.
		Assert.Equal(new[] { "1", "1", "1", "1", "5", "5", "5", "5", "9", "9", "9", "9", "9" }, places);
		Assert.Equal("9", GameHost.Text(Rank + "/Player/Rank"));
		Assert.Equal("武田家", GameHost.Text(Rank + "/Player/DaimyoName"));
		Assert.False(GameHost.Find(Rank + "/LoadingPanel").activeSelf);
		Assert.Empty(Engine.Errors);
	}
}
