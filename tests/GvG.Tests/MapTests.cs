// The map of gvgMain (issue 10): province menu, boards, popups, alert buttons, map refresh, clear, rank-up, resume.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class MapTests
{
	const string Panel = "Canvas/Panel";
	const string Menu = "Canvas/Panel/GvGMenu(Clone)";

	// 登録済みの自分 (既定は武田家) で地図に入る
	static GvGPlayer Enter(int daimyoId = 3, string profile = "profile.json")
	{
		GameHost.Start(profile, false);
		GvGDataStore.getInstance().InsertGvGPlayer(PreviewLabs.PlayerPrefs.GetString("userId"), "藤吉郎", 14, daimyoId, 1340, 100, 90, 80, null);
		HostSetup.Enter();
		GameHost.Run(4);
		return GvGDataStore.getInstance().MyGvGPlayer;
	}

	static void Reload()
	{
		GvGController.reloadScene();
		GameHost.Run(4);
	}

	static GvGPlayer Server(string userId)
	{
		GvGPlayer p = null;
		GvGDataStore.getGvGPlayerFromUserId(userId, (e, o, g) => p = g);
		GameHost.Run(0.2f);
		return p;
	}

	static bool Shown(int msgId) { return GameHost.Show(Panel).Contains(Message.GetMessage(msgId)); }

	static bool Enabled(string path) { return GameHost.Find(path).GetComponent<Button>().enabled; }

	static void OpenMenu(int kuniId)
	{
		GameHost.Click(Panel + "/KuniIconView/" + kuniId);
		GameHost.Run(1);
	}

	[Fact]
	public void MoveTakesThePlayerToAnOwnProvince()
	{
		GvGPlayer me = Enter();
		int to = me.Location == 5 ? 6 : 5;
		OpenMenu(to);
		Assert.Equal("武田家", GameHost.Text(Menu + "/DaimyoName/Value"));
		GameHost.Click(Menu + "/Move");
		GameHost.Run(1);

		Assert.Equal(to, Server(me.UserId).Location);
		Assert.NotNull(GameHost.Find(Panel + "/KuniIconView/" + to + "/BusyoUnit"));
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
		Assert.Null(GameHost.Find(Menu + "/BusyoNoValue"));
		GameHost.Click(Panel + "/TouchBack(Clone)", "CloseBoard.onClick");
		OpenMenu(7);
		Assert.Null(GameHost.Find(Menu + "/Attack/Text"));

		// 浪人: 今いる国では仕官、他の国へは移動だけ
		me = Enter(0);
		OpenMenu(me.Location);
		Assert.NotNull(GameHost.Find(Menu + "/Join"));
		Assert.Null(GameHost.Find(Menu + "/Move"));
		Assert.Null(GameHost.Find(Menu + "/Attack"));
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
		me.ObjectId = "gone";
		GameHost.Click(Menu + "/Move");
		GameHost.Run(0.5f);
		Assert.True(Shown(335));
		Assert.NotNull(GameHost.Find(Menu));
	}

	[Fact]
	public void RoninJoinsTheClanOfTheProvinceAndResignsAgain()
	{
		GvGPlayer me = Enter(0);
		int daimyoId = GvGDataStore.getInstance().getDaimyoIdByKuniId(me.Location);
		OpenMenu(me.Location);
		GameHost.Click(Menu + "/Join");
		GameHost.Run(5);
		me = GvGDataStore.getInstance().MyGvGPlayer;
		Assert.Equal(daimyoId, me.GvGDaimyoId);
		Assert.Equal(Daimyo.getClanName(daimyoId) + "家", GameHost.Text(Panel + "/Header/Daimyo/Value"));

		GameHost.Click(Panel + "/SubButtonViewLeft/Player");
		GameHost.Run(1);
		GameHost.Click(Panel + "/Player(Clone)/UpperView/HR");
		GameHost.Click(Panel + "/Player(Clone)/HR/ScrollView/Content/Resign");
		GameHost.Run(5);
		Assert.Equal(0, Server(me.UserId).GvGDaimyoId);
		Assert.Equal(Message.GetMessage(307), GameHost.Text(Panel + "/Header/Daimyo/Value"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChangeOfGeneralCosts500BusyoDamaAndTellsTheClan()
	{
		GvGPlayer me = Enter();
		GameHost.Click(Panel + "/SubButtonViewLeft/Player");
		GameHost.Run(1);
		GameHost.Click(Panel + "/Player(Clone)/UpperView/HR");
		GameHost.Click(Panel + "/Player(Clone)/HR/ScrollView/Content/Change");
		GameHost.Run(0.5f);
		const string Select = Panel + "/FirstGvGBoardBusyoSelect(Clone)";
		GameHost.Click(Select + "/ScrollView/Content/BusyoSlot[0]", "GvGStart.OnClick");
		int busyoId = GameHost.Find(Select + "/ScrollView/Content/BusyoSlot[0]").GetComponent<GvGStart>().busyoId;
		GameHost.Click(Select + "/BusyoSelect", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(string.Format(Message.GetMessage(424), me.UserName, new BusyoInfoGet().getName(busyoId, 1)), GameHost.Show("Canvas/ChatWindow"));
		GameHost.Run(5);

		Assert.Equal(busyoId, GvGDataStore.getInstance().MyGvGPlayer.GvGBusyoId);
		Assert.Equal(500, BusyoDama.get());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void KunkouRaisesOwnStats()
	{
		GvGPlayer me = Enter();
		GvGDataStore.addKunkou(me.ObjectId, 30);
		me.Kunkou += 30;
		GameHost.Click(Panel + "/SubButtonViewLeft/Player");
		GameHost.Run(1);
		const string Skill = Panel + "/Player(Clone)/Skill";
		GameHost.Click(Skill + "/HpAdd/HpAdd");
		GameHost.Click(Skill + "/HpAdd/HpAdd");
		GameHost.Click(Skill + "/AtkAdd/AtkAdd");
		Assert.Equal("-30", GameHost.Text(Skill + "/Minus"));
		GameHost.Click(Skill + "/Confirm");
		GameHost.Run(0.5f);

		GvGPlayer saved = Server(me.UserId);
		Assert.Equal((1360, 101, 0), (saved.HP, saved.ATK, saved.Kunkou));
		Assert.True(Shown(296));
		Assert.Null(GameHost.Find(Panel + "/Player(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StatRaiseRefusesNothingTooLittleKunkouAndTheCap()
	{
		GvGPlayer me = Enter();
		GvGDataStore.addKunkou(me.ObjectId, 10);
		me.Kunkou += 10;
		GameHost.Click(Panel + "/SubButtonViewLeft/Player");
		GameHost.Run(1);
		const string Skill = Panel + "/Player(Clone)/Skill";
		GameHost.Click(Skill + "/Confirm");
		Assert.True(Shown(290));
		GameHost.Click(Skill + "/SpdAdd/SpdAdd");
		Assert.True(Shown(293));
		GameHost.Find(Skill + "/DfcSlider").GetComponent<Slider>().value = GameHost.Find(Skill + "/DfcSlider").GetComponent<Slider>().maxValue;
		GameHost.Click(Skill + "/DfcAdd/DfcAdd");
		Assert.True(Shown(291));
		Assert.Equal(10, Server(me.UserId).Kunkou);
	}

	[Fact]
	public void TroopsComeBackForHyourou()
	{
		GvGPlayer me = Enter();
		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		Assert.Equal("340", GameHost.Text(Panel + "/Header/HP/Value"));
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		GameHost.Run(0.2f);
		Assert.Equal("-75", GameHost.Text(Panel + "/HpAddConfirm(Clone)/minus"));
		GameHost.Click(Panel + "/HpAddConfirm(Clone)/ConfirmYes");
		GameHost.Run(0.5f);

		Assert.Equal(1340, Server(me.UserId).HPNow);
		Assert.Equal(25, Hyourou.get());
		Assert.Equal("1340", GameHost.Text(Panel + "/Header/HP/Value"));
		Assert.True(Shown(295));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TroopRestoreNeedsMissingTroopsAndPaysWithBusyoDamaWhenHyourouIsShort()
	{
		GvGPlayer me = Enter();
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		Assert.True(Shown(292));

		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		Hyourou.set(10);
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		GameHost.Run(0.2f);
		Assert.Equal(Message.GetMessage(294), GameHost.Text(Panel + "/HpAddConfirm(Clone)/Text"));
		GameHost.Click(Panel + "/HpAddConfirm(Clone)/ConfirmYes");
		GameHost.Run(0.5f);
		Assert.Equal((925, 10), (BusyoDama.get(), Hyourou.get()));

		GvGDataStore.updateHpNow(me.ObjectId, 340);
		Reload();
		BusyoDama.set(0);
		GameHost.Click(Panel + "/Header/HP/HpNowAdd");
		Assert.True(Shown(66));
		Assert.Null(GameHost.Find(Panel + "/HpAddConfirm(Clone)"));
	}
}
