// 内政: the castle screen of the player's own province, building castles and forts, reinforcing them.
using System;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests check the 内政 castle screen through OpenNaisei, which starts the engine without
/// entering and sets a battle window. It inserts player user0001aa, moves them to a location, runs
/// an optional hook, sets Hyourou and BusyoDama, then enters and opens province 6's Naisei screen.
/// Each test then clicks paths under N and compares resource counters, the player's kunkou from the
/// stored row, GvGShiro and GvGToride rows, and shown message numbers. Taken together, the numbers
/// show that each reinforcement step costs 10 hyourou for 1 kunkou, that HP rises by 10 per step,
/// and that values stop at a maximum that counts what is already there.
/// </summary>
[Collection("engine")]
public class NaiseiTests
{
	/// <summary>
	/// Hierarchy path of the instantiated Naisei screen; the tests build their button and text
	/// paths from it.
	/// </summary>
	const string N = "Canvas/Panel/Naisei(Clone)";

	/// <summary>
	/// Reads kunkou from the row of user0001aa, the player that OpenNaisei inserts. First throws if
	/// that row is missing.
	/// </summary>
	static int Kunkou() { return Convert.ToInt32(GameHost.Rows(GvGPlayer.Table).First(r => "user0001aa".Equals(r["userId"]))["kunkou"]); }

	/// <summary>A 武田家 player standing in `location`, a battle window now or 3 hours away, castles/forts put in first;
	/// then 信濃's menu → Naisei.</summary>
	static void OpenNaisei(int hyourou = 100, int busyoDama = 1000, int location = 6, bool battleNow = false, Action before = null)
	{
		GameHost.Start(enter: false);
		DateTime now = DateTime.Now;
		// The window start is written as hour*100+minute. With battleNow the start is the current
		// time, so a battle is running. Otherwise the start is three hours ahead: at 22:15,
		// (22+3)%24*100 gives 100, that is 01:00.
		GameHost.SetBattleWindow(battleNow ? now.Hour * 100 + now.Minute : (now.Hour + 3) % 24 * 100, 60);
		GvGDataStore.getInstance().InsertGvGPlayer("user0001aa", "藤吉郎", 13, 3, 1000, 80, 70, 60, null);
		// The default location 6 matches the province icon clicked below. Any other value makes
		// the screen refuse to open.
		GvGDataStore.updateLocation(GameHost.Rows(GvGPlayer.Table).First(r => "user0001aa".Equals(r["userId"])).ObjectId, location);
		// The hook runs before Enter, so castles or forts it inserts already exist when the screen
		// first loads.
		if (before != null) before();
		Hyourou.set(hyourou);
		BusyoDama.set(busyoDama);
		HostSetup.Enter();
		GameHost.Run(3);
		GameHost.Click("Canvas/Panel/KuniIconView/6");
		GameHost.Run(1);
		GameHost.Click("Canvas/Panel/GvGMenu(Clone)/Naisei", "GvGMenuNaisei.OnClick");
		GameHost.Run(1);
	}

	[Fact]
	public void TheCastleScreenListsTheProvincesCastlesAndMakesTheDefaultOne()
	{
		OpenNaisei();
		// With no castle in province 6, opening the screen makes one default row: stage 10 with
		// 500 HP.
		NCMBObject shiro = Assert.Single(GameHost.Rows(GvGShiro.Table));
		Assert.Equal((6, 10, 500), (Convert.ToInt32(shiro["gvgKuniId"]), Convert.ToInt32(shiro["gvgStageId"]), Convert.ToInt32(shiro["hp"])));
		Assert.Equal("海津城", GameHost.Text(N + "/ScrollView/Content/10/Name"));
		Assert.Equal("海津城", GameHost.Text(N + "/Right/Exist/Name/Value"));
		Assert.Equal("1", GameHost.Text(N + "/ShirNo/Now"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheCastleScreenOpensOnlyWhereThePlayerStandsAndOutsideBattleHours()
	{
		OpenNaisei(location: 5);
		Assert.True(GameHost.Shown(476));
		Assert.Null(GameHost.Find(N));

		// During battle hours the screen shows 399 and does not even create the default castle.
		OpenNaisei(battleNow: true);
		Assert.True(GameHost.Shown(399));
		Assert.Null(GameHost.Find(N));
		Assert.Empty(GameHost.Rows(GvGShiro.Table));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BuildingACastleCostsHyourouGives10KunkouAndStartsConstruction()
	{
		OpenNaisei();
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.Equal("深志城", GameHost.Text("Canvas/Panel/ShiroAddConfirm(Clone)/Title"));
		GameHost.Click("Canvas/Panel/ShiroAddConfirm(Clone)/ConfirmNew");
		// A second click before Run, while the first save is still pending, only shows 319.
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.True(GameHost.Shown(319));
		GameHost.Run(1);

		// Building took all 100 hyourou, left BusyoDama untouched and gave 10 kunkou.
		Assert.Equal((0, 1000, 10), (Hyourou.get(), BusyoDama.get(), Kunkou()));
		NCMBObject shiro = GameHost.Rows(GvGShiro.Table).Single(r => Convert.ToInt32(r["gvgStageId"]) == 9);
		Assert.Equal(100, Convert.ToInt32(shiro["hp"]));
		Assert.True(GameHost.Shown(300));
		// The new stage 9 castle starts at 100 HP, so 400 remain out of 500.
		Assert.Equal("残400", GameHost.Text(N + "/ScrollView/Content/9/Wip/Value"));
		Assert.Equal("2", GameHost.Text(N + "/ShirNo/Now"));
		// While stage 9 is still under construction, another add shows 320.
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.True(GameHost.Shown(320));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NoCastleWithoutHyourouOrBusyoDamaNorPastTenAndNoFortWithoutTheCost()
	{
		// With 30 of each resource, the castle add shows 66 and the fort add shows 302, and no
		// fort row is written.
		OpenNaisei(hyourou: 30, busyoDama: 30);
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.True(GameHost.Shown(66));
		GameHost.Click(N + "/Preview/1");
		GameHost.Type(N + "/Right/New/InputField", "北砦");
		GameHost.Click(N + "/Right/New/ConfirmNew");
		Assert.True(GameHost.Shown(302));
		Assert.Empty(GameHost.Rows(GvGToride.Table));

		OpenNaisei(before: () => {
			// Filling stages 1 to 10 reaches the castle limit. The add then shows 301 and no
			// confirm dialog opens.
			for (int stage = 1; stage <= 10; stage++) GvGDataStore.InsertShiroAsync(6, stage, 500, 0, 0, null);
		});
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.True(GameHost.Shown(301));
		Assert.Null(GameHost.Find("Canvas/Panel/ShiroAddConfirm(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BuildingAFortNeedsANameCosts50AndGives5Kunkou()
	{
		OpenNaisei();
		GameHost.Click(N + "/Preview/1");
		// Confirming with an empty name shows 298 and leaves hyourou at 100.
		GameHost.Click(N + "/Right/New/ConfirmNew");
		Assert.True(GameHost.Shown(298));
		Assert.Equal(100, Hyourou.get());
		GameHost.Type(N + "/Right/New/InputField", "北砦");
		GameHost.Click(N + "/Right/New/ConfirmNew");
		GameHost.Run(1);

		Assert.Equal((50, 5), (Hyourou.get(), Kunkou()));
		NCMBObject toride = Assert.Single(GameHost.Rows(GvGToride.Table));
		// The fort is attached to stage 10, the default castle, with fort id 1 and 50 HP.
		Assert.Equal(("北砦", 10, 1, 50), ((string)toride["gvgTorideName"], Convert.ToInt32(toride["gvgStageId"]), Convert.ToInt32(toride["gvgTorideId"]), Convert.ToInt32(toride["hp"])));
		Assert.True(GameHost.Shown(299));
		Assert.Equal("北砦", GameHost.Text(N + "/Right/Exist/Name/Value"));
		// The list's HP for stage 10 adds the castle's 500 and the fort's 50.
		Assert.Equal("550", GameHost.Text(N + "/ScrollView/Content/10/Hp"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ReinforcingACastleAndAFortSpendsHyourouForKunkouUpToTheMaximum()
	{
		OpenNaisei(before: () => {
			GvGDataStore.InsertShiroAsync(6, 10, 500, 0, 0, null);
			GvGDataStore.InsertTorideAsync(6, 10, 3, "南砦", 50, 1000, 0, null);
		});
		string exist = N + "/Right/Exist/";
		GameHost.Click(exist + "Confirm");
		// Confirming before anything has been added only shows 290.
		Assert.True(GameHost.Shown(290));
		GameHost.Click(exist + "HpAdd/HpAdd");
		GameHost.Click(exist + "Reset");
		Assert.Equal("+0", GameHost.Text(exist + "HpAdd/Value"));
		GameHost.Click(exist + "HpAdd/HpAdd");
		GameHost.Click(exist + "HpAdd/HpAdd");
		GameHost.Click(exist + "AtkAdd/AtkAdd");
		GameHost.Click(exist + "DfcAdd/DfcAdd");
		// Four steps, two HP, one attack and one defence, cost 10 hyourou each, 40 in total.
		Assert.Equal("-40", GameHost.Text(exist + "Minus"));
		GameHost.Click(exist + "Confirm");
		GameHost.Run(0.5f);
		// 100 minus 40 leaves 60 hyourou, and each step gives 1 kunkou.
		Assert.Equal((60, 4), (Hyourou.get(), Kunkou()));
		NCMBObject shiro = Assert.Single(GameHost.Rows(GvGShiro.Table));
		// Two HP steps add 10 each, taking 500 to 520, and attack and defence rise by 1 each.
		Assert.Equal((520, 1, 1), (Convert.ToInt32(shiro["hp"]), Convert.ToInt32(shiro["atk"]), Convert.ToInt32(shiro["dfc"])));
		Assert.True(GameHost.Shown(296));
		// 570 is the castle's 520 plus fort 3's 50.
		Assert.Equal("570", GameHost.Text(N + "/ScrollView/Content/10/Hp"));

		GameHost.Click(N + "/Preview/3");
		GameHost.Click(exist + "AtkAdd/AtkAdd");
		// Fort 3 already has 1000 attack, so the arrow refuses with 291 and no cost is added.
		Assert.True(GameHost.Shown(291));
		GameHost.Click(exist + "HpAdd/HpAdd");
		GameHost.Click(exist + "Confirm");
		GameHost.Run(0.5f);
		NCMBObject toride = Assert.Single(GameHost.Rows(GvGToride.Table));
		Assert.Equal((60, 1000), (Convert.ToInt32(toride["hp"]), Convert.ToInt32(toride["atk"])));
		// One HP step on the fort: 50 to 60 HP, hyourou 60 to 50, kunkou 4 to 5.
		Assert.Equal((50, 5), (Hyourou.get(), Kunkou()));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ANewCastleIsPaidInBusyoDamaAndFinishedAt500WithBusyoDamaWhenHyourouRunsOut()
	{
		OpenNaisei(hyourou: 0);
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		GameHost.Click("Canvas/Panel/ShiroAddConfirm(Clone)/ConfirmNew");
		GameHost.Run(1);
		// With no hyourou, the castle costs 100 BusyoDama.
		Assert.Equal(900, BusyoDama.get());
		string up = N + "/Right/ShiroUp/";
		GameHost.Click(up + "Confirm");
		Assert.True(GameHost.Shown(290));
		GameHost.Click(up + "HpAdd/HpAdd");
		GameHost.Run(0.5f);
		// With hyourou at 0, the HP arrow opens the stone dialog. Slider value 4 spends 400
		// BusyoDama.
		GameHost.Find("Canvas/Panel/StonePowerupConfirm(Clone)/StoneSlider").GetComponent<Slider>().value = 4;
		GameHost.Click("Canvas/Panel/StonePowerupConfirm(Clone)/YesStonePowerup");
		GameHost.Run(0.5f);

		// 400 BusyoDama gives 40 kunkou on top of the 10 for building, and it raises stage 9 from
		// 100 to the full 500. That completes construction and removes the Wip label.
		Assert.Equal((500, 10 + 40), (BusyoDama.get(), Kunkou()));
		Assert.Equal(500, Convert.ToInt32(GameHost.Rows(GvGShiro.Table).Single(r => Convert.ToInt32(r["gvgStageId"]) == 9)["hp"]));
		Assert.True(GameHost.Shown(296));
		Assert.Null(GameHost.Find(N + "/ScrollView/Content/9/Wip"));
		Assert.Equal("500", GameHost.Text(N + "/ScrollView/Content/9/Hp"));
		Assert.NotNull(GameHost.Find(N + "/Preview/shiro/lightning(Clone)"));
		Assert.Null(GameHost.Find("Canvas/Panel/StonePowerupConfirm(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WhenTheServerFailsNothingIsBuiltOrPaidAndBuildingGoesOn()
	{
		OpenNaisei();
		// 城の一覧が取れない: 既定の城をもう一つ作らない
		UnityEngine.Object.Destroy(GameHost.Find(N));
		// The predicate makes only the find on the castle table fail, so the screen cannot learn
		// which castles exist.
		NCMBStore.Offline = (c, op) => c == GvGShiro.Table && op == "find";
		GameHost.Click("Canvas/Panel/GvGMenu(Clone)/Naisei", "GvGMenuNaisei.OnClick");
		GameHost.Run(1);
		Assert.True(GameHost.Shown(113));
		Assert.Null(GameHost.Find(N));
		NCMBStore.Offline = null;
		GameHost.Click("Canvas/Panel/GvGMenu(Clone)/Naisei", "GvGMenuNaisei.OnClick");
		GameHost.Run(1);
		// Once back online, reopening finds the default castle and adds none.
		Assert.Single(GameHost.Rows(GvGShiro.Table));

		// 城も砦も登録に失敗すると兵糧と勲功が戻る
		NCMBStore.Offline = (c, op) => (c == GvGShiro.Table || c == GvGToride.Table) && op == "save";
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		GameHost.Click("Canvas/Panel/ShiroAddConfirm(Clone)/ConfirmNew");
		GameHost.Run(1);
		GameHost.Click(N + "/Preview/1");
		GameHost.Type(N + "/Right/New/InputField", "北砦");
		GameHost.Click(N + "/Right/New/ConfirmNew");
		GameHost.Run(1);
		// Neither failed save kept its cost or reward, and the HP and hyourou labels show the
		// restored values.
		Assert.Equal((100, 0), (Hyourou.get(), Kunkou()));
		Assert.Empty(GameHost.Rows(GvGToride.Table));
		Assert.Equal("500", GameHost.Text(N + "/ScrollView/Content/10/Hp"));
		Assert.Equal("100/100", GameHost.Text(N + "/Hyourou/Value"));
		Assert.True(GameHost.Shown(113));

		// 登録中のままにならず, もう一度建てられる
		NCMBStore.Offline = null;
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		GameHost.Click("Canvas/Panel/ShiroAddConfirm(Clone)/ConfirmNew");
		GameHost.Run(1);
		// After the failures the add is no longer blocked as pending, and the castle is saved next
		// to the default one.
		Assert.Equal(2, GameHost.Rows(GvGShiro.Table).Count);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ArrowsStopAtTheMaximumCountingWhatIsAlreadyAdded()
	{
		OpenNaisei(before: () => GvGDataStore.InsertShiroAsync(6, 10, 480, 0, 0, null));
		string up = N + "/Right/ShiroUp/";
		GameHost.Click(up + "HpAdd/HpAdd");
		GameHost.Click(up + "HpAdd/HpAdd");
		GameHost.Click(up + "HpAdd/HpAdd");
		// With the castle at 480 HP, the third step would pass the 500 limit, so it is refused
		// with 291 and only +20 stays.
		Assert.True(GameHost.Shown(291));
		Assert.Equal("+20", GameHost.Text(up + "HpAdd/Value"));
		GameHost.Click(up + "Confirm");
		GameHost.Run(0.5f);
		Assert.Equal(500, Convert.ToInt32(Assert.Single(GameHost.Rows(GvGShiro.Table))["hp"]));
		// Only the two accepted steps cost anything: 20 hyourou and 2 kunkou.
		Assert.Equal((80, 2), (Hyourou.get(), Kunkou()));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheNextCastleIsNamedInThePlayersLanguage()
	{
		// Setting langId to 2 makes the next castle's name appear as shown in English. Hyourou 0
		// makes building use BusyoDama and sends the HP arrow to the stone dialog.
		OpenNaisei(hyourou: 0, before: () => PreviewLabs.PlayerPrefs.SetInt("langId", 2));
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.Equal("Fukashi Castle", GameHost.Text("Canvas/Panel/ShiroAddConfirm(Clone)/Title"));
		GameHost.Click("Canvas/Panel/ShiroAddConfirm(Clone)/ConfirmNew");
		GameHost.Run(1);
		// 武将玉で建築中の城を仕上げる
		GameHost.Click(N + "/Right/ShiroUp/HpAdd/HpAdd");
		GameHost.Run(0.5f);
		GameHost.Find("Canvas/Panel/StonePowerupConfirm(Clone)/StoneSlider").GetComponent<Slider>().value = 4;
		GameHost.Click("Canvas/Panel/StonePowerupConfirm(Clone)/YesStonePowerup");
		GameHost.Run(0.5f);
		// Once stage 9 is complete, the next add offers a different castle, again named in
		// English.
		GameHost.Click(N + "/ShirNo/ShiroAdd");
		Assert.Equal("Ueda Castle", GameHost.Text("Canvas/Panel/ShiroAddConfirm(Clone)/Title"));
		Assert.Empty(Engine.Errors);
	}
}
