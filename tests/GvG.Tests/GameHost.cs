// The start as the tests drive it: a fresh store and prefs, the host's scenes and entry, frames of simulated time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NCMB;
using UnityEngine;
using Xunit;

public static class GameHost
{
	/// <summary>Starts the program as the host does, on a fresh NCMB store (from the seed) and fresh prefs.</summary>
	public static void Start(string profile = "profile.json", bool enter = true)
	{
		string dir = Path.Combine(Path.GetTempPath(), "gvgtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Engine.Reset();
		NCMB.NCMBStore.Path = Path.Combine(dir, "ncmb-store.json");
		PreviewLabs.PlayerPrefs.Path = Path.Combine(dir, "test.prefs");
		PreviewLabs.PlayerPrefs.DeleteAll();
		foreach (Type t in new[] { typeof(Hyourou), typeof(BusyoDama) })
			t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		UnityEngine.Random.Generator = new System.Random(1);
		HostSetup.LoadProfile(Path.Combine(AppContext.BaseDirectory, profile));
		Scenes.Register();
		if (enter) HostSetup.Enter();
	}

	/// <summary>Switches the prefs to another player's (the store stays shared), as a second host would.</summary>
	public static void UsePrefs(string name)
	{
		PreviewLabs.PlayerPrefs.Path = Path.Combine(Path.GetDirectoryName(NCMB.NCMBStore.Path), name + ".prefs");
		foreach (Type t in new[] { typeof(Hyourou), typeof(BusyoDama) })
			t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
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
