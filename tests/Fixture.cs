// Shared set-up: the room server in this process, a fresh data folder and engine per test, the
// host's scenes and commands, a fixed frame time, and a second room client playing the other player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The other player: its own client of the room server. Like the game, it relays the first copy of
/// each exchange-data and drop-check message it gets (unless Echo is off).
/// </summary>
public sealed class Peer : RealTimeMultiplayerListener
{
	public readonly RealTimeClient Client = new RealTimeClient();
	public readonly List<string> Got = new List<string>();
	public bool Connected, Echo = true;
	readonly HashSet<string> seen = new HashSet<string>();

	public Peer() { Assert.True(Client.IsServerReachable()); }

	public string Id => Client.GetSelf().ParticipantId;

	public void Send(string message)
	{
		seen.Add(message);
		Client.SendMessageToAll(true, message);
	}

	public void OnRoomConnected(bool success) { Connected = success; }
	public void OnLeftRoom() { Connected = false; }
	public void OnParticipantLeft(Participant participant) { }
	public void OnPeersDisconnected(string[] participantIds) { }

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
		string m = Encoding.UTF8.GetString(data);
		Got.Add(m);
		if (Echo && (m.StartsWith("E#") || m.StartsWith("C#")) && seen.Add(m)) Client.SendMessageToAll(true, m);
	}
}

public abstract class GameTest : IDisposable
{
	protected const float Dt = 0.05f;
	/// <summary>Start at the origin, a checkpoint 100 ahead, the finish 200 ahead.</summary>
	protected const string Map = "m|AAA:0,0,0,0|AAB:0,0,100,0|AAC:0,0,200,0";
	protected readonly List<string> Reports = new List<string>();
	readonly List<Peer> peers = new List<Peer>();

	static GameTest()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		MethodInfo main = Assembly.Load("RoomServer").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
		Console.SetOut(TextWriter.Null);
		new Thread(() => main.Invoke(null, new object[] { new[] { "--port", port.ToString() } })) { IsBackground = true }.Start();
		PlayGamesPlatform.ServerPort = port;
		// The game's client connects first, so its id sorts before every peer's.
		for (int i = 0; i < 50 && !PlayGamesPlatform.Instance.RealTime.IsServerReachable(); i++) Thread.Sleep(100);
	}

	protected GameTest()
	{
		Driver.Reset();
		Driver.dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		GlobalStaticVariables.matchState = 0;
		GlobalStaticVariables.countdown = true;
		GlobalStaticVariables.timerUpStart = 0f;
		GlobalStaticVariables.exchangeDatas = new Dictionary<string, string>();
		GlobalStaticVariables.multiplayerNextMap = new List<string>();
		GlobalStaticVariables.pIdAlreadySelectedMap = new List<string>();
		GlobalStaticVariables.selectedNextMapFileName = GlobalStaticVariables.mapCache = GlobalStaticVariables.loadScene = string.Empty;
		GlobalStaticVariables.mapSelected = GlobalStaticVariables.trackValidated = false;
		GlobalStaticVariables.opponentVehicleSetPositions = new List<Vector3>();
		GlobalStaticVariables.soundDefaultVolume = 0.5f;
		GlobalStaticVariables.soloPlayTracksFilenames = GlobalStaticVariables.soloPlayTracksTimes = new string[0];
		GlobalStaticVariables.soloPlayMapSlotIdx = GlobalStaticVariables.trackCheckpointCount = 0;
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		Driver.Reported += Reports.Add;
		Scenes.Register();
		Scenes.CreateKeptObjects();
	}

	public void Dispose()
	{
		Driver.Reported -= Reports.Add;
		foreach (Peer p in peers) p.Client.Disconnect();
		Directory.Delete(Driver.dataPath, true);
	}

	/// <summary>
	/// Host commands, each followed by a frame; "wait S" runs S seconds of frames.
	/// </summary>
	protected void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			string printed = string.Empty;
			float wait = Commands.Execute(line, s => printed += s);
			Assert.DoesNotContain("no button", printed);
			Wait(wait);
		}
	}

	protected void Wait(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Dt)); i++)
		{
			if (peers.Count > 0) Thread.Sleep(2);
			Driver.Step(Dt);
		}
		Assert.True(Driver.exceptions.Count == 0, string.Join("\n", Driver.exceptions));
	}

	protected void Until(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds && !done(); t += Dt) Wait(Dt);
		Assert.True(done());
	}

	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	protected static GameObject Obj(string name) => Driver.sceneObjects.Last(g => g.name == name);
	protected static string Me => MultiplayerController.Instance.GetMyParticipantId();

	protected static void Near(Vector3 want, Vector3 got, float within = 0.01f) => Assert.True((want - got).magnitude < within, want + " != " + got);

	/// <summary>A message of another player, handed to the game as the room client would.</summary>
	protected static void Msg(string from, string text) =>
		MultiplayerController.Instance.OnRealTimeMessageReceived(true, from, Encoding.UTF8.GetBytes(text));

	/// <summary>The exchanged data: ours (nickname Ann) and the others' ("id|nick|...").</summary>
	protected static void Players(params string[] others)
	{
		GlobalStaticVariables.exchangeDatas = new Dictionary<string, string> { { Me, Me + "|Ann" } };
		foreach (string d in others) GlobalStaticVariables.exchangeDatas[d.Split('|')[0]] = d;
	}

	/// <summary>A multiplayer race on Map with these opponents, without a room.</summary>
	protected MatchGameController Race(params string[] others)
	{
		Players(others);
		GlobalStaticVariables.multiplayerNextMap.Add(Map);
		Run("scene Match", "wait 0.2");
		return Find<MatchGameController>();
	}

	/// <summary>The editor's test drive or solo play of a map file.</summary>
	protected MatchGameController Drive(string mode, string map = Map)
	{
		File.WriteAllText(Path.Combine(Driver.dataPath, "t.trx"), map);
		Run("scene Match " + mode + " t.trx");
		return Find<MatchGameController>();
	}

	protected Peer NewPeer()
	{
		Peer p = new Peer();
		peers.Add(p);
		return p;
	}

	/// <summary>
	/// A quick room of the game and a new peer (whose id sorts first when peerFirst), both players'
	/// data as exchanged, and MapSelect loaded.
	/// </summary>
	protected Peer MapSelectRoom(bool peerFirst = false)
	{
		Peer p = NewPeer();
		if (peerFirst)
		{
			RealTimeClient rt = PlayGamesPlatform.Instance.RealTime;
			rt.Disconnect();
			for (int i = 0; i < 200 && rt.GetSelf() != null; i++) Thread.Sleep(5);
			Assert.True(rt.IsServerReachable());
		}
		MultiplayerController.Instance.SignInAndStartMPGameQuickRace(1, 1);
		p.Client.CreateQuickGame(1, 1, p);
		Until(() => p.Connected && Driver.sceneName == Scenes.ExchangeData);
		Players(p.Id + "|Bob");
		Run("scene MapSelect");
		return p;
	}
}
