// Covert actions (謀略): scouting, counter-scouting, recruiting and its answer, expulsion and its vote, history tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its world from GameHost.Start through TwoClans or ProposeExpulsion. The
/// "engine" collection keeps these tests from running in parallel with the other classes that share
/// the engine and store.
/// </summary>
[Collection("engine")]
public class BouryakuTests
{
	const string P = "Canvas/Panel/";
	/// <summary>
	/// Board is the covert-action board as it is spawned under the panel. Paths below add
	/// ScrollView/Content/&lt;button&gt; or a tab name to it.
	/// </summary>
	const string Board = P + "Bouryaku(Clone)/";

	/// <summary>藤吉郎 (profile) joins 織田家, 源五郎 (profile2) 武田家 (slot 1; slot 3: 織田家, the clans sorted by members); plays on as 源五郎.</summary>
	static void TwoClans(int p2Slot = 1)
	{
		GameHost.Start("profile.json", false);
		// 合戦時間の外で (合戦中は追放・調略の通知が出ない)
		GameHost.SetBattleWindow((DateTime.Now.Hour + 2) % 24 * 100, 60);
		HostSetup.Enter();
		// Join(0) stores 藤吉郎 while profile is active. Play then switches the device to profile2,
		// so Join(p2Slot) stores 源五郎, and the test goes on as him until it calls Play again.
		GameHost.Join(0);
		GameHost.Play("profile2");
		GameHost.Join(p2Slot);
	}

	/// <summary>
	/// Me is read again on every use. Before Play("profile") it is 源五郎, whom Offer credits, and the
	/// assertions made after switching read 藤吉郎.
	/// </summary>
	static GvGPlayer Me { get { return GvGDataStore.getInstance().MyGvGPlayer; } }

	static List<GvGBouryaku> Rows()
	{
		List<GvGBouryaku> rows = null;
		GvGDataStore.getGvGBouryakuAsync(GvGBouryaku.Type.Dummy, 0, 0, 0, (e, list) => rows = list);
		// The store answers through the callback. Run(0.2f) gives it time to fire, and rows stays
		// null if it has not fired by then.
		GameHost.Run(0.2f);
		return rows;
	}

	/// <summary>A notice (chat row) to a clan.</summary>
	static bool Notice(int daimyoId, int messageId, params object[] args)
	{
		// This builds the exact text of the notice, for example message 410 with 源五郎 and the
		// province name, and GameHost.Notice looks for that text under the clan id.
		return GameHost.Notice(daimyoId, string.Format(Message.GetMessage(messageId), args));
	}

	/// <summary>The next success roll (Random.value) gives v.</summary>
	static void Roll(double v) { UnityEngine.Random.Generator = new Fixed(v); }

	/// <summary>
	/// Sample and NextDouble are both overridden, so every draw routed through either returns v.
	/// Roll(0) then reads as a success and Roll(0.99) as a failure in the tests below.
	/// </summary>
	class Fixed : System.Random
	{
		readonly double v;
		public Fixed(double v) { this.v = v; }
		protected override double Sample() { return v; }
		public override double NextDouble() { return v; }
	}

	/// <summary>A province's menu, then its 謀略 board.</summary>
	static void OpenBouryaku(int kuniId)
	{
		GameHost.Click(P + "KuniIconView/" + kuniId);
		// The province menu gets a second to appear before its Bouryaku button is looked up.
		GameHost.Run(1);
		GameHost.Click(P + "GvGMenu(Clone)/Bouryaku", "GvGMenuBouryaku.OnClick");
		GameHost.Run(0.5f);
	}

	[Fact]
	public void MenuShowsScoutingOddsForAnotherClanAndExpulsionForTheOwn()
	{
		TwoClans();
		Assert.Equal(3, Me.GvGDaimyoId);
		// 藤吉郎's province belongs to the other clan, so the board offers scouting (Cyouhou) with
		// its odds and no counter-scouting (Boucyou).
		OpenBouryaku(GameHost.Player("user0001aa").Location);
		// 源五郎の防御 / その国にいる織田家の者の防御の合計
		int total = GvGMenuInfo.getInfo().gvgPlayerList.Sum(p => p.DFC);
		// The odds are rounded up. A DFC of 70 against a total of 90 gives 7000 / 90 = 77.8, shown
		// as "78%".
		Assert.Equal(Mathf.CeilToInt(Me.DFC * 100f / total) + "%", GameHost.Text(Board + "ScrollView/Content/Cyouhou/Ratio"));
		Assert.Null(GameHost.Find(Board + "ScrollView/Content/Boucyou"));
		GameHost.Click(P + "TouchBack(Clone)", "CloseBoard.onClick");
		// The old board is destroyed by its path, so the Find calls below reach the board opened
		// in his own province and not this one.
		UnityEngine.Object.Destroy(GameHost.Find(Board.TrimEnd('/')));
		OpenBouryaku(Me.Location);
		Assert.Null(GameHost.Find(Board + "ScrollView/Content/Cyouhou"));
		Assert.NotNull(GameHost.Find(Board + "ScrollView/Content/Boucyou"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// Every board click goes under P with the GvGMenuBouryaku.OnClick handler, then runs half a
	/// second by default for the result to show.
	/// </summary>
	static void Click(string path, float run = 0.5f)
	{
		GameHost.Click(P + path, "GvGMenuBouryaku.OnClick");
		GameHost.Run(run);
	}

	/// <summary>源五郎 scouts 藤吉郎's province with the roll given.</summary>
	static int Scout(double roll)
	{
		int kuniId = GameHost.Player("user0001aa").Location;
		OpenBouryaku(kuniId);
		Click("Bouryaku(Clone)/ScrollView/Content/Cyouhou");
		// The roll is set after the board opens and before the confirm button is pressed.
		Roll(roll);
		Click("CyouhouConfirm(Clone)/CyouhouConfirm");
		return kuniId;
	}

	[Fact]
	public void ScoutingSucceedsOnceForAProvince()
	{
		TwoClans();
		int kuniId = Scout(0);
		Assert.True(GameHost.Shown(317));
		// The ten-hyourou cost leaves 90, and 源五郎 earns one kunkou.
		Assert.Equal(90, Hyourou.get());
		Assert.Equal(1, GameHost.Player("user0002bb").Kunkou);
		GvGBouryaku row = Rows().Single();
		// The single row records the scout from clan 3 to clan 1 in that province, and clan 3 gets
		// notice 410 naming 源五郎 and the province.
		Assert.Equal((GvGBouryaku.Type.Chouhou, 3, 1, kuniId), (row.BouryakuId, row.FromGvGDaimyoId, row.ToGvGDaimyoId, row.Location));
		Assert.True(Notice(3, 410, "源五郎", KuniInfo.GetKuniName(kuniId)));
		// 調査済みの国
		Click("Bouryaku(Clone)/ScrollView/Content/Cyouhou");
		Assert.True(GameHost.Shown(390));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ScoutingFailsStillCostingHyourouAndWantsTenHyourou()
	{
		TwoClans();
		Scout(0.99);
		Assert.True(GameHost.Shown(318));
		// A failed roll still costs the same 10 hyourou but stores no row.
		Assert.Equal(90, Hyourou.get());
		Assert.Empty(Rows());
		// With 9, one short of the cost, the button shows 66 and never opens the confirm dialog.
		Hyourou.set(9);
		Click("Bouryaku(Clone)/ScrollView/Content/Cyouhou");
		Assert.True(GameHost.Shown(66));
		Assert.Null(GameHost.Find(P + "CyouhouConfirm(Clone)"));
	}

	[Fact]
	public void CounterScoutingRemovesAScoutRowByChance()
	{
		TwoClans();
		// 藤吉郎 first stores a scout row against 源五郎's province, which gives the counter-scouting
		// something to remove.
		GameHost.Play("profile");
		// 藤吉郎が源五郎の国を調べる
		int kuniId = GameHost.Player("user0002bb").Location;
		OpenBouryaku(kuniId);
		Click("Bouryaku(Clone)/ScrollView/Content/Cyouhou");
		Roll(0);
		Click("CyouhouConfirm(Clone)/CyouhouConfirm");
		GameHost.Play("profile2");
		OpenBouryaku(kuniId);
		// Each counter-scout opens Boucyou on the own-province board, sets the roll and then
		// confirms.
		Action<double> boucyou = roll => {
			Click("Bouryaku(Clone)/ScrollView/Content/Boucyou");
			Roll(roll);
			Click("BoucyouConfirm(Clone)/BoucyouConfirm");
		};
		// A failed roll (0.99) shows 350 and keeps the row.
		boucyou(0.99);
		Assert.True(GameHost.Shown(350));
		Assert.Single(Rows());
		// A successful roll shows 351 naming the scouting clan. It deletes the row, gives 源五郎 one
		// kunkou and sends notices to both clans.
		boucyou(0);
		Assert.True(GameHost.Shown(351, "織田"));
		Assert.Empty(Rows());
		Assert.Equal(1, GameHost.Player("user0002bb").Kunkou);
		Assert.True(Notice(3, 411, "源五郎"));
		Assert.True(Notice(1, 427, "武田"));
		boucyou(0);
		// 調査がなくても兵糧は減る
		Assert.True(GameHost.Shown(349));
		// Three tries at 10 each, the last with no row left to find, leave 70.
		Assert.Equal(70, Hyourou.get());
		Assert.Empty(Engine.Errors);
	}

	/// <summary>源五郎 (150 kunkou) gets an offer from 藤吉郎 worth the slider's steps.</summary>
	static void Offer(int steps)
	{
		// The 150 kunkou go to 源五郎 while he is still the player on the device. Play("profile")
		// then makes 藤吉郎 the one who offers.
		GvGDataStore.addKunkou(Me.ObjectId, 150);
		GameHost.Play("profile");
		OpenBouryaku(GameHost.Player("user0002bb").Location);
		Click("Bouryaku(Clone)/ScrollView/Content/Betray");
		// Slider.value clamps the step count to the slider's range before storing it, and it fires
		// onValueChanged only when the stored value changes.
		GameHost.Find(P + "CyouryakuConfirm(Clone)/Slider").GetComponent<UnityEngine.UI.Slider>().value = steps;
		Click("CyouryakuConfirm(Clone)/CyouryakuConfirm");
	}

	[Fact]
	public void RecruitingOffersAndTopsUp()
	{
		TwoClans();
		Offer(3);
		Assert.True(GameHost.Shown(322, "源五郎"));
		// At 10 hyourou per step, three steps leave 70 and the single top-up step below leaves 60.
		// The row's score follows the steps, 3 and then 4.
		Assert.Equal(70, Hyourou.get());
		// Me is now 藤吉郎, who holds 3 kunkou after the three-step offer.
		Assert.Equal(3, Me.Kunkou);
		GvGBouryaku row = Rows().Single();
		Assert.Equal((GvGBouryaku.Type.Chouryaku, "user0002bb", 1, 3, 3), (row.BouryakuId, row.TargetUserId, row.FromGvGDaimyoId, row.ToGvGDaimyoId, row.Score));
		Assert.True(Notice(1, 412, "藤吉郎", "武田", "源五郎"));
		// 調略中の相手はもう選べない
		Click("Bouryaku(Clone)/ScrollView/Content/Betray");
		Assert.True(GameHost.Shown(321));
		// 調略中の通知から積み増す (1目盛り)
		GameHost.Run(11);
		GameHost.Click(P + "RoomView/Content/chouryaku_from", "GvGChouryakuButton.OnClick");
		GameHost.Run(1);
		Assert.Equal(string.Format(Message.GetMessage(329), "藤吉郎", "武田", "源五郎", 30), GameHost.Text(P + "CyouryakuConfirm(Clone)/Text"));
		Click("CyouryakuConfirm(Clone)/CyouryakuConfirm");
		Assert.True(GameHost.Shown(332));
		Assert.Equal(4, Rows().Single().Score);
		Assert.Equal(60, Hyourou.get());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TooFewKunkouLeavesNoOneToRecruit()
	{
		// Without the 150 kunkou that Offer adds, 源五郎 cannot be chosen. The board shows the same
		// 321 as for a target already being recruited and opens no confirm dialog.
		TwoClans();
		GameHost.Play("profile");
		OpenBouryaku(GameHost.Player("user0002bb").Location);
		Click("Bouryaku(Clone)/ScrollView/Content/Betray");
		Assert.True(GameHost.Shown(321));
		Assert.Null(GameHost.Find(P + "CyouryakuConfirm(Clone)"));
	}

	/// <summary>源五郎 opens the offer from his alert.</summary>
	static void Answer(string button)
	{
		// 藤吉郎 makes a one-step offer, and switching back to profile2 lets 源五郎 open the
		// chouryaku_to alert and press the given dialog button.
		Offer(1);
		GameHost.Play("profile2");
		GameHost.Click(P + "RoomView/Content/chouryaku_to", "GvGChouryakuButton.OnClick");
		GameHost.Run(0.5f);
		GameHost.Click(P + "BetrayConfirmBoard(Clone)/" + button, "MessageDialog.OnClick");
		GameHost.Run(0.5f);
	}

	[Fact]
	public void DefectingMovesThePlayerToTheRecruitingClan()
	{
		TwoClans();
		// 339 は gvgMain を読み直す前に出る
		Answer("YesButton");
		GameHost.Run(4);
		Assert.Contains(string.Format(Message.GetMessage(339), "織田"), GameHost.Log);
		// gvgMain を読み直して織田家の者として
		Assert.Equal(1, Me.GvGDaimyoId);
		Assert.Equal(1, Me.Betray);
		// 申し出の1 - 罰 ceil(階級3 × 3% × 150) = 14
		Assert.Equal(137, Me.KunkouAcm);
		Assert.Empty(Rows());
		// Clan 3, which he left, gets notice 414.
		Assert.True(Notice(3, 414, "武田", "源五郎", "織田"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DefectingDownARankIsNotAnnouncedAsARise()
	{
		TwoClans();
		Answer("YesButton");
		GameHost.Run(2);
		// He joins at rank 2, and the promotion message 405 naming that rank must not appear.
		Assert.Equal(2, Me.RankId);
		Assert.False(GameHost.Shown(405, "足軽組頭"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RefusingDeletesTheOffer()
	{
		TwoClans();
		Answer("NoButton");
		// Refusing shows 340, deletes the offer row and its alert, keeps him in clan 3 and tells
		// clan 1 with notice 425.
		Assert.True(GameHost.Shown(340));
		Assert.Empty(Rows());
		Assert.Null(GameHost.Find(P + "RoomView/Content/chouryaku_to"));
		Assert.Equal(3, Me.GvGDaimyoId);
		Assert.True(Notice(1, 425, "武田", "源五郎", "織田"));
	}

	/// <summary>Both in 織田家: 源五郎 (150 kunkou), then 藤吉郎 proposes to expel him.</summary>
	static void ProposeExpulsion()
	{
		// Slot 3 puts 源五郎 in 織田家, so both players are in clan 1.
		TwoClans(3);
		GvGDataStore.addKunkou(Me.ObjectId, 150);
		GameHost.Play("profile");
		OpenBouryaku(GameHost.Player("user0002bb").Location);
		Click("Bouryaku(Clone)/ScrollView/Content/Tsuihou");
		Click("TsuihouConfirm(Clone)/TsuihouConfirm");
	}

	[Fact]
	public void ExpulsionProposalCostsFiftyHyourou()
	{
		ProposeExpulsion();
		Assert.True(GameHost.Shown(323, "源五郎"));
		// The proposal takes 50 hyourou (50 left) and gives 藤吉郎 5 kunkou. The row's score is
		// Me.DFC, read while Me is 藤吉郎.
		Assert.Equal(50, Hyourou.get());
		Assert.Equal(5, GameHost.Player("user0001aa").Kunkou);
		GvGBouryaku row = Rows().Single();
		Assert.Equal((GvGBouryaku.Type.Tsuihou, "user0002bb", 1, 1, Me.DFC), (row.BouryakuId, row.TargetUserId, row.FromGvGDaimyoId, row.ToGvGDaimyoId, row.Score));
		// 提案中の者は選べない, 兵糧50未満は動画
		Click("Bouryaku(Clone)/ScrollView/Content/Tsuihou");
		Assert.True(GameHost.Shown(325));
		// 49 is one short of the cost, so the button shows 66.
		Hyourou.set(49);
		Click("Bouryaku(Clone)/ScrollView/Content/Tsuihou");
		Assert.True(GameHost.Shown(66));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>The player on the device votes from the "tsuihou" alert.</summary>
	static void Vote(string button)
	{
		// This waits 11 seconds for the tsuihou alert, checks that its question names 源五郎, then
		// presses the button and runs a full second for the vote to settle.
		GameHost.Run(11);
		GameHost.Click(P + "RoomView/Content/tsuihou", "GvGTsuihouButton.onClick");
		GameHost.Run(0.5f);
		Assert.Equal(string.Format(Message.GetMessage(342), "源五郎"), GameHost.Text(P + "TsuihouConfirm(Clone)/Text"));
		Click("TsuihouConfirm(Clone)/" + button, 1);
	}

	[Theory]
	[InlineData("TsuihouConfirm", 429, 0)]
	[InlineData("TsuihouConfirmNo", 430, 1)]
	public void ExpulsionIsSettledByHalfTheClansKunkou(string button, int result, int daimyoId)
	{
		ProposeExpulsion();
		// 藤吉郎の賛成 5 / 155: まだ決まらない
		Vote("TsuihouConfirm");
		Assert.True(GameHost.Shown(345));
		Assert.Null(GameHost.Find(P + "RoomView/Content/tsuihou"));
		// 源五郎の 150 で決まる (可決なら浪人に)
		GameHost.Play("profile2");
		// The total is 155 (5 + 150), so half is 77.5 and 150 passes it either way. Yes makes him
		// clan 0 with message 429, and no keeps him in clan 1 with 430. Both remove the proposal
		// row and every gvgVote row.
		Vote(button);
		Assert.True(GameHost.Shown(result, "源五郎"));
		Assert.Equal(daimyoId, GameHost.Player("user0002bb").GvGDaimyoId);
		Assert.Empty(Rows());
		Assert.Empty(GameHost.Rows("gvgVote"));
		// Clan 1 gets the same result message as a notice.
		Assert.True(Notice(1, result, "源五郎"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HistoryTabsListTheClansCovertActions()
	{
		TwoClans();
		GvGDataStore.addKunkou(Me.ObjectId, 150);
		GameHost.Play("profile");
		// Opened from the side menu before any action exists, each tab shows its empty-list text
		// (361, 362).
		GameHost.Click(P + "SubButtonViewLeft/Bouryaku");
		GameHost.Run(1);
		Click("Bouryaku(Clone)/UpperView/CyouryakuTab");
		Click("Bouryaku(Clone)/UpperView/TsuihouTab");
		Assert.Equal(Message.GetMessage(361), GameHost.Text(Board + "Cyouryaku/Text"));
		Assert.Equal(Message.GetMessage(362), GameHost.Text(Board + "Tsuihou/Text"));
		// The side-menu board is destroyed, so the board opened from the province is the only one
		// under that path.
		UnityEngine.Object.Destroy(GameHost.Find(P + "Bouryaku(Clone)"));
		// 源五郎の国を調べ, 源五郎を調略し, 追放を提案する
		int kuniId = GameHost.Player("user0002bb").Location;
		OpenBouryaku(kuniId);
		Click("Bouryaku(Clone)/ScrollView/Content/Cyouhou");
		Roll(0);
		Click("CyouhouConfirm(Clone)/CyouhouConfirm");
		Click("Bouryaku(Clone)/ScrollView/Content/Betray");
		Click("CyouryakuConfirm(Clone)/CyouryakuConfirm");
		Click("Bouryaku(Clone)/ScrollView/Content/Tsuihou");
		Click("TsuihouConfirm(Clone)/TsuihouConfirm");
		// After the three actions, clan 1 gets notice 428 and clan 3 gets 429.
		Assert.True(Notice(1, 428, "藤吉郎", "武田", "源五郎"));
		Assert.True(Notice(3, 429, "源五郎"));
		UnityEngine.Object.Destroy(GameHost.Find(P + "Bouryaku(Clone)"));
		GameHost.Run(0.1f);

		GameHost.Click(P + "SubButtonViewLeft/Bouryaku");
		GameHost.Run(1);
		// The scouted province's icon on the history board is marked done and lists 源五郎 among its
		// players.
		GvGMenu scouted = GameHost.Find(Board + "Cyouhou/KuniIconView/" + kuniId).GetComponent<GvGMenu>();
		Assert.True(scouted.cyouhouDoneFlg);
		Assert.Contains(scouted.gvgPlayerList, p => p.UserName == "源五郎");
		Click("Bouryaku(Clone)/UpperView/CyouryakuTab");
		// The recruiting slot reads "1+150", and the expulsion slot reads "0/0" for agreed kunkou.
		// Tapping that slot shows 402.
		Assert.Equal("1+150", GameHost.Text(Board + "Cyouryaku/ScrollView/Content/SubCyouryakuSlot/KunkouValue"));
		Click("Bouryaku(Clone)/UpperView/TsuihouTab");
		Assert.Equal("0/0", GameHost.Text(Board + "Tsuihou/ScrollView/Content/SubTsuihouSlot/AgreeKunkouValue"));
		Click("Bouryaku(Clone)/Tsuihou/ScrollView/Content/SubTsuihouSlot");
		Assert.True(GameHost.Shown(402));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFailedDefectionClosesTheWaitPanelAndLeavesThePlayerWhereHeWas()
	{
		TwoClans();
		Offer(1);
		GameHost.Play("profile2");
		GameHost.Click(P + "RoomView/Content/chouryaku_to", "GvGChouryakuButton.OnClick");
		GameHost.Run(0.5f);
		// From here every save to the GvGPlayer table fails. The test expects message 113, no wait
		// panel left and 源五郎 still in clan 3.
		NCMB.NCMBStore.Offline = (c, op) => c == GvGPlayer.Table && op == "save";
		GameHost.Click(P + "BetrayConfirmBoard(Clone)/YesButton", "MessageDialog.OnClick");
		GameHost.Run(2);
		Assert.True(GameHost.Shown(113));
		Assert.Null(GameHost.Find(P + "WaitPanel(Clone)"));
		Assert.Equal(3, GameHost.Player("user0002bb").GvGDaimyoId);
	}

	[Fact]
	public void HistoryTabsOfATargetWhoIsGoneDoNotStayWaiting()
	{
		// 源五郎への調略と追放の提案が残ったまま, 源五郎の記録がなくなる
		ProposeExpulsion();
		// A recruiting row from clan 1 to clan 3 is added next to the expulsion proposal, then
		// 源五郎's player row is deleted. Both tabs then list actions whose target has no player row.
		GvGDataStore.InsertBouryakuAsync("user0001aa", "user0002bb", GvGBouryaku.Type.Chouryaku, 1, 3, 3);
		GameHost.Rows(GvGPlayer.Table).Single(r => "user0002bb".Equals(r["userId"])).DeleteAsync();
		GameHost.Run(0.2f);
		UnityEngine.Object.Destroy(GameHost.Find(P + "Bouryaku(Clone)"));
		GameHost.Click(P + "SubButtonViewLeft/Bouryaku");
		GameHost.Run(1);
		// Each tab must finish loading without leaving a wait panel open.
		foreach (string tab in new[] { "CyouryakuTab", "TsuihouTab" }) {
			Click("Bouryaku(Clone)/UpperView/" + tab);
			Assert.Null(GameHost.Find(P + "WaitPanel(Clone)"));
		}
		Assert.Empty(Engine.Errors);
	}
}
