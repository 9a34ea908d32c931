// The start's set-up: settings, the profile (what the rest of the game holds before GvG starts), scenes, entry.
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

public static class HostSetup
{
	/// <summary>Reads settings and the profile, registers the scenes and enters GvG.</summary>
	public static void Start(string profilePath)
	{
		string dir = AppContext.BaseDirectory;
		JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "hostsettings.json"))).AsObject();
		Application.version = Environment.GetEnvironmentVariable("GVG_APP_VERSION") ?? (string)settings["version"];
		Application.identifier = (string)settings["identifier"];
		Scenes.Register();
		Engine.BuildScene("mainStage");
	}

	public static void Quit()
	{
		Engine.SendToAll("OnApplicationQuit");
	}
}
