// The start: does the Unity host's part (scenes, frame loop in real time, typed input) and no more.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// With no argument HostSetup falls back to profile.json beside the program.
		HostSetup.Start(args.Length > 0 ? args[0] : null);
		var lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so a background thread fills the queue. CompleteAdding at end
		// of input lets the loop stop once the queue is empty.
		new Thread(() => {
			string l;
			while ((l = Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		Console.WriteLine(HostShell.Help);
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (true) {
			double now = clock.Elapsed.TotalSeconds;
			// Frames advance by real elapsed seconds, roughly 0.02 plus the work done in each
			// pass.
			Engine.Step((float)(now - last));
			last = now;
			// While a "wait" runs, frames keep stepping but no command is taken.
			if (now >= waitUntil) {
				string line;
				if (lines.TryTake(out line)) {
					float wait;
					if (!HostShell.Execute(line, out wait)) break;
					waitUntil = now + wait;
				} else if (lines.IsCompleted) break;
			}
			Thread.Sleep(20);
		}
		HostSetup.Quit();
		return 0;
	}
}
