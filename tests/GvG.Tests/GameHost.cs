// The start as the tests drive it: a fresh store and prefs, the host's scenes and entry, frames of simulated time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NCMB;
using UnityEngine;
using Xunit;

public static class GameHost
{
	static readonly Action<string> console = Debug.Output;

	/// <summary>The log lines since the start (a Message popup logs its text too); the console still gets them.</summary>
	public static readonly List<string> Log = new List<string>();

	/// <summary>Starts the program as the host does, on a fresh NCMB store (from the seed) and fresh prefs.</summary>
	public static void Start(string profile = "profile.json", bool enter = true)
	{
		string dir = Path.Combine(Path.GetTempPath(), "gvgtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Engine.Reset();
		Log.Clear();
		Debug.Output = line => { Log.Add(line); console(line); };
		NCMB.NCMBStore.Path = Path.Combine(dir, "ncmb-store.json");
		NCMB.NCMBStore.Offline = null;
		UsePrefs(Path.Combine(dir, "test.prefs"));
		UnityEngine.Random.Generator = new System.Random(1);
		HostSetup.LoadProfile(Path.Combine(AppContext.BaseDirectory, profile));
		Scenes.Register();
		if (enter) HostSetup.Enter();
	}

	// the prefs file, read afresh (hyourou and busyoDama keep theirs in memory)
	static void UsePrefs(string path)
	{
		PreviewLabs.PlayerPrefs.Path = path;
		foreach (Type t in new[] { typeof(Hyourou), typeof(BusyoDama) })
			t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>Another player takes the device: the program starts again on his prefs and enters GvG (the store stays shared).</summary>
	public static void Play(string profile)
	{
		Assert.Empty(Engine.Errors);
		Engine.Reset();
		UsePrefs(Path.Combine(Path.GetDirectoryName(NCMB.NCMBStore.Path), profile + ".prefs"));
		HostSetup.LoadProfile(Path.Combine(AppContext.BaseDirectory, profile + ".json"));
		Scenes.Register();
		HostSetup.Enter();
		Run(4);
	}

	/// <summary>First entry on the board: the first busyo, the daimyo slot given (2: 武田家), the name typed when given.</summary>
	public static void Join(int daimyoSlot = 2, string name = null)
	{
		const string P = "Canvas/Panel/";
		Run(2);
		Click(P + "FirstGvGBoard(Clone)/Busyo", "GvGStart.OnClick");
		Run(0.5f);
		Click(P + "FirstGvGBoardBusyoSelect(Clone)/ScrollView/Content/BusyoSlot[1]", "GvGStart.OnClick");
		Click(P + "FirstGvGBoardBusyoSelect(Clone)/BusyoSelect", "GvGStart.OnClick");
		Click(P + "FirstGvGBoard(Clone)/Daimyo", "GvGStart.OnClick");
		Run(0.5f);
		Click(P + "FirstGvGBoardDaimyoSelect(Clone)/ScrollView/Content/DaimyoSlot[" + daimyoSlot + "]", "GvGStart.OnClick");
		Click(P + "FirstGvGBoardDaimyoSelect(Clone)/DaimyoSelect", "GvGStart.OnClick");
		Run(0.5f);
		if (name != null) Type(P + "FirstGvGBoard(Clone)/InputField", name);
		Click(P + "FirstGvGBoard(Clone)/Start", "GvGStart.OnClick");
		Run(1);
		Click(P + "FirstGvGBoardConfirm(Clone)/ConfirmYes", "GvGStart.OnClick");
		Run(4);
	}

	/// <summary>Whether a clan got a notice (a row of its chat) with this text.</summary>
	public static bool Notice(int daimyoId, string text)
	{
		return Rows(GvGChat.Table).Any(r => (string)r["message"] == text && Convert.ToInt32(r["gvgDaimyoId"]) == daimyoId);
	}

	/// <summary>Whether a message (with its arguments) was shown since the start: a Message popup logs its text.</summary>
	public static bool Logged(int messageId, params object[] args)
	{
		return Log.Contains(string.Format(Message.GetMessage(messageId), args));
	}

	/// <summary>Whether a message (with its arguments) is on the map's panel now.</summary>
	public static bool Shown(int messageId, params object[] args)
	{
		return Show("Canvas/Panel").Contains(string.Format(Message.GetMessage(messageId), args));
	}

	/// <summary>A player's row on the server.</summary>
	public static GvGPlayer Player(string userId)
	{
		GvGPlayer found = null;
		GvGDataStore.getGvGPlayerFromUserId(userId, (e, o, p) => found = p);
		Run(0.2f);
		return found;
	}

	/// <summary>Runs frames of simulated time.</summary>
	public static void Run(float seconds, float dt = 0.1f)
	{
		for (float t = 0; t < seconds; t += dt) Engine.Step(dt);
	}

	/// <summary>The store's rows of a table, read through an NCMB query.</summary>
	public static List<NCMBObject> Rows(string table)
	{
		List<NCMBObject> rows = null;
		new NCMBQuery<NCMBObject>(table) { Limit = 1000 }.FindAsync((l, e) => rows = l);
		Run(0.1f);
		return rows;
	}

	/// <summary>One battle window in place of the season's: from startTime (HHmm) for minutes.</summary>
	public static NCMBObject SetBattleWindow(int startTime, int minutes)
	{
		foreach (NCMBObject row in Rows(GvGKassenTime.Table)) row.DeleteAsync();
		NCMBObject window = new NCMBObject(GvGKassenTime.Table);
		window[GvGKassenTime.Column.startTime] = startTime;
		window[GvGKassenTime.Column.kassenMinutes] = minutes;
		window.SaveAsync();
		return window;
	}

	public static GameObject Find(string path) { return HostShell.Locate(path); }

	public static void Click(string path, string handler = null)
	{
		GameObject g = HostShell.Locate(path, true);
		Assert.True(g != null, "no object " + path);
		Engine.Click(g, handler);
	}

	public static void Type(string path, string text)
	{
		HostShell.Locate(path, true).GetComponent<UnityEngine.UI.InputField>().text = text;
	}

	public static string Show(string path = "") { return HostShell.Show(path); }

	/// <summary>A typed host command (touch, pause, disconnect, add, ...), as the host runs it.</summary>
	public static void Command(string line)
	{
		float wait;
		HostShell.Execute(line, out wait);
	}

	public static string Text(string path) { return Find(path).GetComponent<UnityEngine.UI.Text>().text; }
}
