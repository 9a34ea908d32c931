// Parts that the rest of the game starts: version check, review prompt, asset check, master tables, PvP reload,
// server time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NCMB;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// These tests drive game components through GameHost, which starts the engine, advances simulated
/// time with Run, clicks objects by hierarchy path, and exposes the log, screen text and stored
/// NCMB rows. Sharing the "engine" xUnit collection keeps these tests from running in parallel with
/// the others in that collection. Tests that change process-wide settings restore or override them
/// first: Application.version is reset in a finally block, and GvGMenu.NtpHost is set before each
/// sync. Most tests end by checking that Engine.Errors stayed empty.
/// </summary>
[Collection("engine")]
public class MiscTests
{
	[Fact]
	public void VersionCheckOffersTheStoreToAnOlderAppAndSays406OutsideTheGvGPeriod()
	{
		string version = Application.version;
		// A version below the installed one makes the version check offer the store. The finally
		// block restores the real value, so later tests in the collection see the normal version.
		Application.version = "0.9.0";
		try {
			GameHost.Start();
			GameHost.Run(1);
			Assert.Contains(Message.GetMessage(407), GameHost.Show("Canvas"));
			GameHost.Click("Canvas/TouchBackForGvGKassen(Clone)/ConfirmDialog(Clone)/YesButton", "GvGKassenConfirmDialog.OnClickYes");
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier, GameHost.Log);
			GameHost.Run(1);
			Assert.Null(GameHost.Find("Canvas/TouchBackForGvGKassen(Clone)"));
			Assert.Equal("mainStage", Engine.ActiveSceneName);
		} finally {
			Application.version = version;
		}

		// The second half starts again without entering and deletes every GvGInfo row before
		// HostSetup.Enter. With no GvG period left, the game shows message 406 and stays on
		// mainStage.
		GameHost.Start(enter: false);
		foreach (NCMBObject o in GameHost.Rows(GvGInfo.Table)) o.DeleteAsync();
		HostSetup.Enter();
		GameHost.Run(0.5f);
		Assert.Contains(Message.GetMessage(406), GameHost.Show("Canvas"));
		Assert.Equal("mainStage", Engine.ActiveSceneName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ReviewAlertLaterKeepsTheFlagReviewAndRefuseClearIt()
	{
		GameHost.Start(enter: false);
		// The order matters. "Later" runs first, while reviewRequest is still unset; once Refuse
		// has stored false, a later "Later" could not be told apart.
		foreach (string handler in new[] { "Later", "Refuse", "Review" }) {
			GameObject alert = new GameObject("ReviewAlert");
			alert.AddComponent<ReviewAlert>();
			GameHost.Click("ReviewAlert", "ReviewAlert." + handler);
			GameHost.Run(0.1f);
			Assert.True(alert == null);
			// The expected value is false only for "Later", so that handler must leave the key
			// missing or true. Refuse and Review must store it as false.
			Assert.Equal(handler != "Later", PlayerPrefs.HasKey("reviewRequest") && !PlayerPrefs.GetBool("reviewRequest"));
		}
	}

	[Fact]
	public void ReleaseCheckerNamesTheBusyoWhosePrefabHeisyuDiffersFromBusyoMst()
	{
		GameHost.Start(enter: false);
		((GameObject)Resources.Load("Prefabs/Player/3")).GetComponent<Heisyu>().heisyu = "YR";
		// The log is cleared first, so the exact two-line comparison sees only what ReleaseChecker
		// writes.
		GameHost.Log.Clear();
		new GameObject("ReleaseChecker").AddComponent<ReleaseChecker>();
		GameHost.Run(0.1f);
		Assert.Equal(new[] { "Error Heisyu:3", "Error!" }, GameHost.Log);
	}

	[Fact]
	public void MasterTablesAreRebuiltFromBusyoMstAndKuniMst()
	{
		GameHost.Start(enter: false);
		BusyoInfoGet busyo = new BusyoInfoGet();
		// Counts busyo ids from 1 to getCount whose daimyo id at scenario 0 is non-zero. Each such
		// lord is expected to produce four player rows.
		int lords = Enumerable.Range(1, busyo.getCount()).Count(id => busyo.getDaimyoId(id, 0) != 0);
		GvGPlayerMaster master = new GameObject("GvGPlayerMaster").AddComponent<GvGPlayerMaster>();
		// Running Create twice with unchanged counts shows that a second build replaces the rows
		// instead of adding to them.
		for (int pass = 0; pass < 2; pass++) {
			GvGKuniMaster.Create();
			GameHost.Click("GvGPlayerMaster", "GvGPlayerMaster.Create");
			GameHost.Run(30);
			List<NCMBObject> players = GameHost.Rows(GvGPlayerMaster.Table);
			Assert.Equal(lords * 4, players.Count);
			NCMBObject p = players.First(o => Convert.ToInt32(o["gvgBusyoId"]) == 2 && Convert.ToInt32(o["scenarioId"]) == 3);
			Assert.Equal(busyo.getGvGHP(2), Convert.ToInt32(p["hp"]));
			List<NCMBObject> kuni = GameHost.Rows(GvGKuniMaster.Table);
			Assert.Equal(new KuniInfo().getCount(), kuni.Count);
			Assert.Equal(2, Convert.ToInt32(kuni.First(o => Convert.ToInt32(o["kuniId"]) == 3)["daimyoId0"]));
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ReloadDropsThePvPDataStoreAndLoadsPvPAgain()
	{
		GameHost.Start(enter: false);
		Engine.BuildScene("pvp");
		GameObject store = GameObject.Find("PvPDataStore");
		// The store reference is taken before the click. Unity's == null then reports true once
		// that object is destroyed, while Find locates the new one loaded with the scene.
		new GameObject("Reload").AddComponent<Reload>();
		GameHost.Click("Reload");
		GameHost.Run(0.1f);
		Assert.True(store == null);
		Assert.Equal("pvp", Engine.ActiveSceneName);
		Assert.NotNull(GameObject.Find("PvPDataStore"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ServerTimeComesFromTheNtpServerInJstAndAdvancesWithTheClock()
	{
		GameHost.Start(enter: false);
		// Points the menu at localhost, where Ntp.NtpServer answers.
		GvGMenu.NtpHost = "localhost";
		Ntp.NtpServer.Start();
		GvGMenu menu = new GameObject("Kuni").AddComponent<GvGMenu>();
		menu.SyncDate();
		// The sync runs on a thread, and Date stays DateTime.MinValue until an answer arrives. The
		// loop therefore waits at most 100 rounds of 20 ms of real time plus a simulated 0.1 s.
		for (int i = 0; i < 100 && menu.Date == DateTime.MinValue; i++) {
			Thread.Sleep(20);
			GameHost.Run(0.1f);
		}
		// JST is UTC+9, so the synced Date must lie within 2 seconds of UtcNow plus 9 hours.
		Assert.InRange((menu.Date - DateTime.UtcNow.AddHours(9)).TotalSeconds, -2, 2);
		DateTime before = menu.Date;
		GameHost.Run(60);
		// Run(60) advances only simulated time, so a 60 ± 0.5 s step shows that Date moves with
		// the engine clock after the sync.
		Assert.InRange((menu.Date - before).TotalSeconds, 59.5, 60.5);
		Engine.SendToAll("OnApplicationQuit");
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("127.0.0.2")]	// 答えの無い宛先 (NTP の代役は 127.0.0.1 だけで待つ)
	[InlineData("ntp.invalid")]	// オフライン: 名前が引けない
	public void WithoutAnAnswerTheTimeSyncEndsAndLeavesTheTimeUnset(string host)
	{
		GameHost.Start(enter: false);
		GvGMenu.NtpHost = host;
		GvGMenu menu = new GameObject("Kuni").AddComponent<GvGMenu>();
		menu.SyncDate();
		// The private "thread" field is read by reflection so the test can wait for the sync to
		// end. The test fails if the thread is still running after 8000 ms.
		Thread thread = (Thread)typeof(GvGMenu).GetField("thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
		Assert.True(thread.Join(8000));
		// The engine runs after the join so that any follow-up on the main thread takes place
		// before the test checks that Date is still unset.
		GameHost.Run(0.5f);
		Assert.Equal(DateTime.MinValue, menu.Date);
		Assert.Empty(Engine.Errors);
	}
}
