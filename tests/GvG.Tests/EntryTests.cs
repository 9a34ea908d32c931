// The start (host/): enter GvG, first entry, the map, hyourou.
using UnityEngine;
using Xunit;

[Collection("engine")]
public class EntryTests
{
	const string Board = "Canvas/Panel/FirstGvGBoard(Clone)";

	[Fact]
	public void FirstEntryStoresThePlayerAndOpensTheMap()
	{
		GameHost.Start();
		GameHost.Run(2);
		// With no stored player the first-entry board opens with its name field filled in as 藤吉郎.
		Assert.Equal("藤吉郎", GameHost.Find(Board + "/InputField").GetComponent<UnityEngine.UI.InputField>().text);
		// Joining slot 2 under a new name stores 真田源五郎 with GvGBusyoId 14 and a non-zero province,
		// and the header shows both.
		GameHost.Join(2, "真田源五郎");

		GvGPlayer me = GvGDataStore.getInstance().MyGvGPlayer;
		Assert.Equal("真田源五郎", me.UserName);
		Assert.Equal(14, me.GvGBusyoId);
		Assert.NotEqual(0, me.Location);
		Assert.Equal("真田源五郎", GameHost.Text("Canvas/Panel/Header/Name/Value"));
		Assert.Equal(new KuniInfo().getKuniName(me.Location, 1), GameHost.Text("Canvas/Panel/Header/Location/Value"));
		// 自国と隣国が開く (甲斐・信濃の武田家)
		Assert.True(GameHost.Find("Canvas/Panel/KuniIconView/2").GetComponent<GvGMenu>().gvgOpenKuniFlg);
		Assert.False(GameHost.Find("Canvas/Panel/KuniIconView/1").GetComponent<GvGMenu>().gvgOpenKuniFlg);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EntryRefusesAnEmptyNameAUsedNameAndAMissingBusyo()
	{
		GameHost.Start();
		GameHost.Run(2);
		// Three refused starts in a row: an empty name gives 289, 新参者 gives 287 and 柴田勝家 gives
		// 478. None stores a player, so gvgMyPlayerCount stays 0.
		GameHost.Type(Board + "/InputField", "");
		GameHost.Click(Board + "/Start", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(Message.GetMessage(289), GameHost.Show("Canvas/Panel"));

		GameHost.Type(Board + "/InputField", "新参者");
		GameHost.Click(Board + "/Start", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(Message.GetMessage(287), GameHost.Show("Canvas/Panel"));

		GameHost.Type(Board + "/InputField", "柴田勝家");
		GameHost.Click(Board + "/Start", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(Message.GetMessage(478), GameHost.Show("Canvas/Panel"));
		Assert.Equal(0, GvGDataStore.getInstance().gvgMyPlayerCount);
	}

	[Fact]
	public void OnlyLordGeneralsGiveAnEmptyListThatTheSelectButtonCloses()
	{
		GameHost.Start();
		// myBusyo is set before the board loads. With only 1 and 3 owned, the selection list has
		// no BusyoSlot.
		PreviewLabs.PlayerPrefs.SetString("myBusyo", "1,3");
		GameHost.Run(2);
		GameHost.Click(Board + "/Busyo", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		const string Select = "Canvas/Panel/FirstGvGBoardBusyoSelect(Clone)";
		Assert.DoesNotContain("BusyoSlot", GameHost.Show(Select));
		// BusyoSelect with nothing chosen closes the list, and Start then refuses with 287, as 新参者
		// did above.
		GameHost.Click(Select + "/BusyoSelect", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Null(GameHost.Find(Select));
		GameHost.Click(Board + "/Start", "GvGStart.OnClick");
		GameHost.Run(0.5f);
		Assert.Contains(Message.GetMessage(287), GameHost.Show("Canvas/Panel"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheMapHeaderShowsHyourouRecoveringAndBusyoDama()
	{
		GameHost.Start(enter: false);
		GvGDataStore.getInstance().InsertGvGPlayer("user0001aa", "藤吉郎", 13, 1, 1000, 80, 70, 60, null);
		Hyourou.set(90);
		HostSetup.Enter();
		GameHost.Run(3);
		Assert.Equal("90", GameHost.Text("Canvas/Panel/Hyourou/HyourouCurrentValue"));
		// The stored 1000 shows as busyoDama and clan 1 as 織田家. After 180 more seconds of running,
		// hyourou goes from 90 to 91.
		Assert.Equal("1000", GameHost.Text("Canvas/Panel/Header/BusyoDama/Value"));
		Assert.Equal("織田家", GameHost.Text("Canvas/Panel/Header/Daimyo/Value"));
		GameHost.Run(180, 0.5f);
		Assert.Equal("91", GameHost.Text("Canvas/Panel/Hyourou/HyourouCurrentValue"));
		Assert.Empty(Engine.Errors);
	}
}
