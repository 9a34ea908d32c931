// 外交: 交渉, 同盟, 同盟への投票, 同盟破棄とその投票, 外交ボードのタブ.
// 自分 user0001aa は武田家 (3, 甲斐 5・信濃 6), 相手 user0002bb は徳川家 (2, 三河 3・遠江 4).
using System;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class GaikouTests
{
	/// <summary>
	/// Menu is the content of the diplomacy board opened from a province, and button names are
	/// added to it.
	/// </summary>
	const string Menu = "Canvas/Panel/Gaikou(Clone)/ScrollView/Content/";

	// 新しい store に二人 (と武田家の user0003cc) を入れ、開戦時間を今から外して自分で入る
	static void Setup(int myKunkouAcm = 0)
	{
		GameHost.Start(enter: false);
		Member("user0001aa", "真田源五郎", 3, myKunkouAcm);
		Member("user0002bb", "松平太郎", 2, 10);
		Member("user0003cc", "望月六郎", 3, 20);
		// The window starts two to three hours ahead, wrapping at midnight, so the present lies
		// outside it.
		GameHost.SetBattleWindow((DateTime.Now.Hour + 3) % 24 * 100, 60);
		GameHost.Play("profile");
	}

	static void Member(string userId, string name, int daimyoId, int kunkouAcm)
	{
		// Every member gets GvGBusyoId 14 and the same numbers, and only the clan and kunkouAcm
		// differ. kunkouAcm is written after the insert has had time to land.
		GvGDataStore.getInstance().InsertGvGPlayer(userId, name, 14, daimyoId, 1000, 80, 70, 60, null);
		GameHost.Run(0.2f);
		Set(GvGPlayer.Table, "userId", userId, "kunkouAcm", kunkouAcm);
	}

	static void Set(string table, string key, object value, string column, object to)
	{
		// Values are compared as strings, so a stored 3L matches a key of 3. Every matching row is
		// changed and saved, and Run lets the saves finish.
		foreach (NCMBObject r in GameHost.Rows(table).Where(r => r[key].ToString() == value.ToString())) {
			r[column] = to;
			r.SaveAsync();
		}
		GameHost.Run(0.2f);
	}

	static List<NCMBObject> Gaikou(GvGGaikou.Type type)
	{
		// Convert.ToInt32 accepts the stored number whatever its integer type.
		return GameHost.Rows(GvGGaikou.Table).Where(r => Convert.ToInt32(r["gaikouId"]) == (int)type).ToList();
	}

	// 成立済みの同盟の行 (from → to)
	static void Alliance(int from, int to)
	{
		GvGDataStore.InsertGaikouAsync("user0002bb", GvGGaikou.Type.Doumei, from, to);
		GameHost.Run(0.2f);
		// Set marks every row whose fromGvGDaimyoId is from, whatever its type, so other rows from
		// that clan are marked as well.
		Set(GvGGaikou.Table, "fromGvGDaimyoId", from, "isDoumei", true);
	}

	// 投票の行 (その人の石高で)
	static void Vote(string userId, GvGVote.VoteType type, string rowId, bool agree)
	{
		// The vote needs the voter's player object, so it is inserted inside the lookup callback
		// with the first player found. Run(0.3f) lets both calls finish.
		GvGDataStore.getGvGPlayerListAsyncFromUserId(new List<string> { userId }, (e, l) => GvGDataStore.InsertGvGVoteAsync(type, (int)type, rowId, l[0], agree, null));
		GameHost.Run(0.3f);
	}

	// 前のボードを閉じ、国を押して外交メニューを開く
	static void Open(int kuniId)
	{
		// Boards left by an earlier Open are destroyed first, so the Find calls that follow reach
		// the new ones.
		foreach (string board in new[] { "TouchBack(Clone)", "GvGMenu(Clone)", "Gaikou(Clone)" }) UnityEngine.Object.Destroy(GameObject.Find(board));
		GameHost.Run(0.1f);
		GameHost.Click("Canvas/Panel/KuniIconView/" + kuniId, "GvGMenu.OnClick");
		GameHost.Run(1);
		GameHost.Click("Canvas/Panel/GvGMenu(Clone)/Gaikou", "GvGMenuGaikou.OnClick");
		GameHost.Run(0.5f);
	}

	static string Click(string path, string handler = "GvGMenuGaikou.OnClick")
	{
		GameHost.Click(path, handler);
		GameHost.Run(1);
		// The reply is the text of the last Message(Clone) child of the panel, or null when there
		// is none.
		Transform last = GameHost.Find("Canvas/Panel").transform.Cast<Transform>().LastOrDefault(t => t.name == "Message(Clone)");
		return last == null ? null : last.Find("MessageText").GetComponent<Text>().text;
	}

	// 兵糧が need 未満なら 66 (兵糧不足). 足りればダイアログ (文言 question) を開いて確定し、出た文言を返す
	static string Confirm(string button, int need, string question)
	{
		// For example, Confirm("Doumei", 50, …) sets 49 and expects 66, then sets 100, opens
		// DoumeiConfirm, checks its text, presses its DoumeiConfirm button and returns the message
		// that follows.
		Hyourou.set(need - 1);
		Assert.Equal(Message.GetMessage(66), Click(Menu + button));
		Hyourou.set(100);
		Click(Menu + button);
		Assert.Equal(question, GameHost.Text("Canvas/Panel/" + button + "Confirm(Clone)/Text"));
		return Click("Canvas/Panel/" + button + "Confirm(Clone)/" + button + "Confirm");
	}

	// 払った兵糧・得た勲功と、できた一行 (武田 → 徳川)
	static NCMBObject Paid(int hyourou, int kunkou, GvGGaikou.Type type)
	{
		// The hyourou left and my kunkou are checked together, for example (90, 1) after a
		// 10-hyourou Kousyou from 100.
		Assert.Equal((hyourou, kunkou), (Hyourou.get(), GvGDataStore.getInstance().MyGvGPlayer.Kunkou));
		NCMBObject row = Assert.Single(Gaikou(type));
		// The stored ids come back as long, hence the casts and 3L, 2L.
		Assert.Equal((3L, 2L), ((long)row["fromGvGDaimyoId"], (long)row["toGvGDaimyoId"]));
		return row;
	}

	[Fact]
	public void GaikouOpensTheMenuOfAnotherClansProvinceOnly()
	{
		Setup();
		Open(3);
		// Province 3 belongs to 徳川家, so the board opens with that name, a full 100/100 hyourou and
		// a DoumeiHaki button.
		Assert.Equal("徳川家", GameHost.Text("Canvas/Panel/Gaikou(Clone)/DaimyoKuni"));
		Assert.Equal("100/100", GameHost.Text("Canvas/Panel/Gaikou(Clone)/Hyourou/Value"));
		Assert.NotNull(GameHost.Find(Menu + "DoumeiHaki"));

		Open(5);
		// Province 5 is my own, so the menu's Gaikou button is disabled and no board appears.
		Assert.False(GameHost.Find("Canvas/Panel/GvGMenu(Clone)/Gaikou").GetComponent<Button>().enabled);
		Assert.Null(GameHost.Find("Canvas/Panel/Gaikou(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void KousyouCostsHyourouAndTellsBothClansOncePerPair()
	{
		Setup();
		Open(3);
		// Kousyou needs 10 hyourou and its dialog text is empty. The result names the other clan.
		Assert.Equal("徳川家と交渉しました。", Confirm("Kousyou", 10, ""));
		Paid(90, 1, GvGGaikou.Type.Kousyou);
		string notice = "武田家の真田源五郎が徳川家と交渉しました。";
		Assert.True(GameHost.Notice(3, notice) && GameHost.Notice(2, notice));
		// A second Kousyou to the same clan gives 392.
		Assert.Equal(Message.GetMessage(392), Click(Menu + "Kousyou"));
		Assert.Empty(Engine.Errors);

		// 相手の側からも同じ組は交渉中. 誰もいない国 (武蔵) には 325
		GameHost.Play("profile2");
		Open(5);
		Assert.Equal(Message.GetMessage(392), Click(Menu + "Kousyou"));
		// cpu04002 is moved to province 7 before province 8 is opened, and Kousyou there gives
		// 325.
		Set(GvGPlayer.Table, "userId", "cpu04002", "location", 7);
		Open(8);
		Assert.Equal(Message.GetMessage(325), Click(Menu + "Kousyou"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DoumeiProposalIsRefusedWhilePendingFromEitherSideOrAllied()
	{
		Setup();
		Open(3);
		Assert.Equal("徳川家に同盟を申し込みました。", Confirm("Doumei", 50, "徳川家に同盟を申し込みますか？"));
		// The proposal costs 50 hyourou and gives 5 kunkou, with isDoumei still false while it
		// waits. The Doumei button is then hidden.
		Assert.False((bool)Paid(50, 5, GvGGaikou.Type.Doumei)["isDoumei"]);
		Assert.False(GameHost.Find(Menu + "Doumei").activeSelf);
		string notice = "武田家の真田源五郎が徳川家に同盟を申し込みました。";
		Assert.True(GameHost.Notice(3, notice) && GameHost.Notice(2, notice));

		Open(3);
		// Reopened, the pending proposal gives 393.
		Assert.Equal(Message.GetMessage(393), Click(Menu + "Doumei"));
		// A proposal from clan 4 to my clan 3 makes the Doumei button on province 7 give 391. Once
		// Set marks that proposal isDoumei, the same button gives 394.
		GvGDataStore.InsertGaikouAsync("user0009zz", GvGGaikou.Type.Doumei, 4, 3);
		Open(7);
		Assert.Equal(Message.GetMessage(391), Click(Menu + "Doumei"));
		Set(GvGGaikou.Table, "fromGvGDaimyoId", 4, "isDoumei", true);
		Assert.Equal(Message.GetMessage(394), Click(Menu + "Doumei"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AllianceStandsWhenTheYesVotesWeighAtLeastTheNoVotes()
	{
		Setup();
		// 武田・北条・織田から徳川へ申し入れ. 武田の分には徳川家康 (勲功 500) の反対が入っている
		foreach (int from in new[] { 3, 4, 1 }) GvGDataStore.InsertGaikouAsync("user0009zz", GvGGaikou.Type.Doumei, from, 2);
		GameHost.Run(0.2f);
		Vote("cpu02001", GvGVote.VoteType.Doumei, Gaikou(GvGGaikou.Type.Doumei)[0].ObjectId, false);

		GameHost.Play("profile2");
		// 松平太郎 answers the three alerts in turn with yes, no, yes, and each answer shows 345.
		foreach (string button in new[] { "DoumeiConfirm", "DoumeiConfirmNo", "DoumeiConfirm" }) {
			Click("Canvas/Panel/RoomView/Content/doumei", "GvGDoumeiButton.onClick");
			Assert.EndsWith("家から同盟の申し入れがありました。同盟しますか？", GameHost.Text("Canvas/Panel/DoumeiConfirm(Clone)/Text"));
			Assert.Equal(Message.GetMessage(345), Click("Canvas/Panel/DoumeiConfirm(Clone)/" + button));
		}
		Assert.Equal(0, GameHost.Find("Canvas/Panel/RoomView/Content").transform.childCount);
		Assert.Equal(new[] { true, false, true }, GameHost.Rows(GvGVote.Table).Where(r => (string)r["userId"] == "user0002bb").Select(r => (bool)r["isAgree"]));
		// Only the third proposal, with his yes and no opposing vote, becomes an alliance. The
		// first stays false because cpu02001's no outweighs his yes.
		Assert.Equal(new[] { false, false, true }, Gaikou(GvGGaikou.Type.Doumei).Select(r => (bool)r["isDoumei"]));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DoumeiHakiNeedsAnAllianceAndScoresTheClansKunkouAcm()
	{
		Setup(10);
		Open(3);
		// Before any alliance exists, the DoumeiHaki button gives 453.
		Assert.Equal(Message.GetMessage(453), Click(Menu + "DoumeiHaki"));
		Alliance(2, 3);
		Assert.Equal("徳川家に同盟破棄を申し入れました。", Confirm("DoumeiHaki", 50, "徳川家との同盟を破棄しますか？"));
		// 武田家の人の勲功累計 10 + 20 (CPU の分は数えない)
		Assert.Equal(30L, (long)Paid(50, 5, GvGGaikou.Type.Doumeihaki)["score"]);
		// After the proposal the button is hidden, and reopening gives 454.
		Assert.False(GameHost.Find(Menu + "DoumeiHaki").activeSelf);
		Assert.True(GameHost.Notice(3, "真田源五郎が徳川家に同盟破棄を申し入れました。") && GameHost.Notice(2, "武田家が当家に同盟破棄を申し入れました。"));
		Open(3);
		Assert.Equal(Message.GetMessage(454), Click(Menu + "DoumeiHaki"));
		Assert.Empty(Engine.Errors);
	}

	// 自家の同盟破棄案 (石高の合計 score) に投票する
	static string VoteHaki(int score, string button)
	{
		// 望月六郎 files a break proposal from clan 3 to 2 with the given score. Run(3) lets its alert
		// appear before it is opened and the button is pressed.
		GvGDataStore.InsertGaikouAsync("user0003cc", GvGGaikou.Type.Doumeihaki, 3, 2, score);
		GameHost.Run(3);
		Click("Canvas/Panel/RoomView/Content/doumeihaki", "GvGDoumeihakiButton.onClick");
		return Click("Canvas/Panel/DoumeiHakiConfirm(Clone)/" + button);
	}

	[Fact]
	public void DoumeiHakiVoteBreaksAtHalfYesDropsAtHalfNoElseWaits()
	{
		Setup(10);
		Alliance(2, 3);
		Assert.Equal(Message.GetMessage(345), VoteHaki(100, "DoumeiHakiConfirm"));
		Assert.Single(Gaikou(GvGGaikou.Type.Doumeihaki));
		Assert.Null(GameHost.Find("Canvas/Panel/RoomView/Content/doumeihaki"));

		// No on a score of 20 is exactly half and rejects the proposal. That row goes, while the
		// 100 proposal and the alliance stay.
		Assert.Equal("徳川家との同盟破棄は否決されました。", VoteHaki(20, "DoumeiHakiConfirmNo"));
		Assert.Single(Gaikou(GvGGaikou.Type.Doumeihaki));
		Assert.Single(Gaikou(GvGGaikou.Type.Doumei));
		Assert.True(GameHost.Notice(3, "徳川家との同盟破棄は否決されました。") && GameHost.Notice(2, "武田家による徳川家との同盟破棄は否決されました。"));

		// Yes on 20 is exactly half and breaks the alliance. The Doumei row goes, and only the 100
		// proposal with its one vote remains, plus one notification row with stringId 462 naming
		// clans 3 and 2.
		Assert.Equal("徳川家との同盟を破棄しました。", VoteHaki(20, "DoumeiHakiConfirm"));
		Assert.Empty(Gaikou(GvGGaikou.Type.Doumei));
		Assert.Equal(100L, (long)Assert.Single(Gaikou(GvGGaikou.Type.Doumeihaki))["score"]);
		Assert.Single(GameHost.Rows(GvGVote.Table));
		NCMBObject note = Assert.Single(GameHost.Rows(GvGNotification.Table));
		Dictionary<string, object> dic = (Dictionary<string, object>)note["dictionary"];
		Assert.Equal((462L, 3L, 2L), ((long)note["stringId"], Convert.ToInt64(dic["daimyoId"]), Convert.ToInt64(dic["daimyoId2"])));
		Assert.True(GameHost.Notice(3, "武田家と徳川家の同盟が破棄されました。") && GameHost.Notice(2, "武田家と徳川家の同盟が破棄されました。"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DoumeiHakiVoteShowsEachDeleteThatTheServerRefuses()
	{
		Setup(10);
		Alliance(2, 3);
		// 同盟の行も破棄案の行も消せない: それぞれに 463
		NCMBStore.Offline = (c, op) => c == GvGGaikou.Table && op == "delete";
		VoteHaki(20, "DoumeiHakiConfirm");
		// The break message is still logged and the Doumei row stays, while 463 appears twice,
		// once for each refused delete.
		Assert.Contains("徳川家との同盟を破棄しました。", GameHost.Log);
		Assert.Single(Gaikou(GvGGaikou.Type.Doumei));
		Assert.Equal(2, GameHost.Log.Count(l => l == Message.GetMessage(463)));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DiplomacyBoardTabsLightTalksAlliesAndPendingProposals()
	{
		Setup();
		// This sets up a talk with 徳川 (3 → 2), a pending proposal to clan 4 and an alliance with
		// 織田 (1 → 3). The vote goes on the first Doumei row, which is the proposal to clan 4.
		GvGDataStore.InsertGaikouAsync("user0001aa", GvGGaikou.Type.Kousyou, 3, 2);
		GvGDataStore.InsertGaikouAsync("user0001aa", GvGGaikou.Type.Doumei, 3, 4);
		Alliance(1, 3);
		Vote("cpu04001", GvGVote.VoteType.Doumei, Gaikou(GvGGaikou.Type.Doumei)[0].ObjectId, true);
		GameHost.Click("Canvas/Panel/SubButtonViewLeft/Gaikou", "GvGSubMenu.OnClick");
		GameHost.Run(1);
		const string Map = "Canvas/Panel/Gaikou(Clone)/KuniIconView/";
		Color blue = new Color(100 / 255f, 130 / 255f, 255 / 255f, 1f);
		// On the first tab, of provinces 1 to 8 only 3 and 4 are enabled, and province 3 is blue.
		// Clicking it shows the time left on the talk.
		Assert.Equal(new[] { false, false, true, true, false, false, false, false }, Enumerable.Range(1, 8).Select(k => GameHost.Find(Map + k).GetComponent<Button>().enabled));
		Assert.Equal(blue, GameHost.Find(Map + "3").GetComponent<Image>().color);
		Assert.StartsWith("交渉残時間 : ", Click(Map + "3", "GvGMenu.OnClick"));

		// 織田とは同盟 (青), 北条へは申し入れ中 (黄, SubDoumeiSlot: 票を見る)
		Click("Canvas/Panel/Gaikou(Clone)/UpperView/DoumeiTab");
		Assert.Equal(blue, GameHost.Find(Map + "1").GetComponent<Image>().color);
		Assert.Equal(new Color(1, 1, 0, 1), GameHost.Find(Map + "SubDoumeiSlot").GetComponent<Image>().color);
		// On the alliance tab province 3 is disabled.
		Assert.False(GameHost.Find(Map + "3").GetComponent<Button>().enabled);
		Assert.StartsWith("同盟残時間 : ", Click(Map + "1", "GvGMenu.OnClick"));
		// The pending slot opens a player list titled 467, where the single yes vote gives 100%
		// agreement.
		Click(Map + "SubDoumeiSlot", "GvGMenu.OnClick");
		Assert.Equal(Message.GetMessage(467), GameHost.Text("Canvas/Panel/PlayerList(Clone)/Title"));
		Assert.Equal("100%", GameHost.Text("Canvas/Panel/PlayerList(Clone)/Agree(Clone)/AgreeValue"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void KousyouTimeLeftRunsToTheNextMidnightOfThisMachinesClock()
	{
		Setup();
		GvGDataStore.InsertGaikouAsync("user0001aa", GvGGaikou.Type.Kousyou, 3, 2);
		GameHost.Click("Canvas/Panel/SubButtonViewLeft/Gaikou", "GvGSubMenu.OnClick");
		GameHost.Run(1);
		string text = Click("Canvas/Panel/Gaikou(Clone)/KuniIconView/3", "GvGMenu.OnClick");
		// The text is parsed back into a span. At 21:00:00 it should read 0日 3時間 0分 0秒, and the
		// span must match the time to the next local midnight within two seconds.
		TimeSpan left = TimeSpan.ParseExact(text, @"'交渉残時間 : 'd'日 'h'時間 'm'分 's'秒'", null);
		Assert.InRange((DateTime.Today.AddDays(1) - DateTime.Now - left).TotalSeconds, -2, 2);
		Assert.Empty(Engine.Errors);
	}
}
