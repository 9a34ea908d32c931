// The start's set-up: settings, the profile (what the rest of the game holds before GvG starts), scenes, entry.
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public static class HostSetup
{
	/// <summary>Reads the settings and the profile into the prefs, registers the scenes and enters GvG from mainStage.</summary>
	public static void Start(string profilePath)
	{
		string dir = AppContext.BaseDirectory;
		JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "hostsettings.json"))).AsObject();
		Application.version = Environment.GetEnvironmentVariable("GVG_APP_VERSION") ?? (string)settings["version"];
		Application.identifier = (string)settings["identifier"];
		GvGMenu.NtpHost = (string)settings["ntpHost"];
		// port 123 needs root or CAP_NET_BIND_SERVICE: without it the game runs on, SyncDate gets no answer
		try {
			Ntp.NtpServer.Start();
		} catch (System.Net.Sockets.SocketException e) {
			Debug.Log("NTP stand-in not running: " + e.Message);
		}
		profilePath = profilePath ?? Path.Combine(dir, "profile.json");
		if (Environment.GetEnvironmentVariable("GVG_PREFS") == null) {
			PlayerPrefs.Path = Path.GetFileNameWithoutExtension(profilePath) + ".prefs";
		}
		LoadProfile(profilePath);
		// battles outside the battle windows (GvGMainTimer's debug setting): GVG_KASSEN_SECONDS = seconds left in the battle
		string kassenSeconds = Environment.GetEnvironmentVariable("GVG_KASSEN_SECONDS");
		if (kassenSeconds != null) {
			GvGMainTimer.getInstance().isDebugEnableKassenAnytime = true;
			GvGMainTimer.getInstance().debugKassenRemainSecond = float.Parse(kassenSeconds);
		}
		Scenes.Register();
		Enter();
	}

	/// <summary>What the rest of the game holds before GvG starts: copied into the prefs where a key is absent.</summary>
	public static void LoadProfile(string profilePath)
	{
		JsonObject profile = JsonNode.Parse(File.ReadAllText(profilePath)).AsObject();
		foreach (var pair in profile) {
			bool number = pair.Value.GetValueKind() == System.Text.Json.JsonValueKind.Number;
			if (!PlayerPrefs.HasKey(pair.Key)) {
				if (number) PlayerPrefs.SetInt(pair.Key, (int)pair.Value);
				else PlayerPrefs.SetString(pair.Key, (string)pair.Value);
			}
			// Unity's own prefs hold the same numbers (GvGSubMenu reads langId there)
			if (number) UnityEngine.PlayerPrefs.SetInt(pair.Key, PlayerPrefs.GetInt(pair.Key));
		}
		PlayerPrefs.Flush();
	}

	/// <summary>Enters GvG as the rest of the game does: the version check, then gvgMain when the app is latest.</summary>
	public static void Enter()
	{
		Engine.BuildScene("mainStage");
		// the game is on Photon before GvG: gvgMain reads the lobby's room list and hears OnConnectionFail
		PhotonNetwork.ConnectUsingSettings(GvGConsts.PhotonSettingVersion);
		GvGVersionChecker.CheckLatestVersion(isLatest => {
			if (isLatest) SceneManager.LoadScene("gvgMain");
		});
	}

	public static void Quit()
	{
		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Flush();
	}
}
