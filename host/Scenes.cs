// The scenes the host builds from the objects their code finds by name or path (no scene files exist).
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("mainStage", () => { });
		Engine.RegisterScene("pvp", () => { });
	}
}
