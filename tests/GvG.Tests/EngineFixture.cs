// Shared set-up: the engine stand-in, the NCMB store and the prefs reset to the host's start state.
using System;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

public static class Frames
{
	/// <summary>Runs frames of simulated time.</summary>
	public static void Run(float seconds, float dt = 0.1f)
	{
		for (float t = 0; t < seconds; t += dt) Engine.Step(dt);
	}
}
