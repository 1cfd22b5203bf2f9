// The engine's part that no script holds: a console program that loads the game's scenes, runs
// frames in real time and reads typed commands between them.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Commands are read on a separate thread and taken between fixed 1/60-second frames, so the game
/// keeps running while input waits.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		// Invariant culture makes numbers print and parse with a dot.
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		string data = "data";
		string server = null;
		string scene = "MultiplayerStart";
		// Arguments come in flag/value pairs. An unknown flag skips its value, and a lone last
		// argument is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--server") server = args[i + 1];
			else if (args[i] == "--scene") scene = args[i + 1];
		}

		Driver.dataPath = Path.GetFullPath(data);
		if (server != null)
		{
			// Takes the form "host:port", and the port is optional.
			string[] hostPort = server.Split(':');
			GooglePlayGames.PlayGamesPlatform.ServerHost = hostPort[0];
			if (hostPort.Length > 1) GooglePlayGames.PlayGamesPlatform.ServerPort = int.Parse(hostPort[1]);
		}
		Driver.Reported += text => Console.WriteLine("* " + text);
		Scenes.Register();
		// The kept objects exist before the first scene loads, so its scripts can reach
		// AdManager.Instance and the others.
		Scenes.CreateKeptObjects();
		Driver.LoadScene(scene);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			// End of input lets the loop stop once the queue is empty.
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		const float frame = 1f / 60f;
		Stopwatch clock = Stopwatch.StartNew();
		double next = 0;
		double busyUntil = 0;
		while (!Driver.quitRequested)
		{
			if (clock.Elapsed.TotalSeconds >= busyUntil)
			{
				// True only after input has ended and every command has been taken.
				if (lines.IsCompleted) break;
				if (lines.TryTake(out string command))
				{
					Console.WriteLine("> " + command);
					float wait;
					try
					{
						wait = Commands.Execute(command, Console.WriteLine);
					}
					catch (Exception e)
					{
						// Reflection wraps errors thrown by Click's Invoke, so the inner message
						// is the useful one.
						Console.WriteLine("! " + (e.InnerException ?? e).Message);
						wait = 0;
					}
					if (wait < 0) break;
					busyUntil = clock.Elapsed.TotalSeconds + wait;
				}
			}
			// One frame runs on each pass, even right after a command.
			Driver.Step(frame);
			next += frame;
			double ahead = next - clock.Elapsed.TotalSeconds;
			// Sleeping until the scheduled time keeps real-time pace: with next at 1.000 and 0.990
			// elapsed, it sleeps 10 ms. When frames fall behind there is no sleep, so they catch
			// up.
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		return 0;
	}
}
