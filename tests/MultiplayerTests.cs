// Lobby, quick race setup, invitations, data exchange and map selection (jobs 1-5), with the
// room server and a second client as the other player.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the multiplayer screens end to end: each test loads a scene or a quick room through the
/// fixture, then acts through the host's commands or through a Peer, a second client of the
/// in-process room server that sends and relays messages. Assertions read back the scene name, the
/// info box text, the shared exchange data and the messages the peer received, told apart by
/// prefixes such as E#, M#, N#, S#, C# and O#. Steps that depend on the other client use Until with
/// a time limit instead of a fixed wait.
/// </summary>
public class MultiplayerTests : GameTest
{
	[Fact]
	public void Lobby_QuickRaceOpensAutoMatch_OrTellsNoConnection()
	{
		Run("scene MultiplayerStart");
		// Reachability is changed after the scene loads, so the first click sees no network and
		// must stay on MultiplayerStart with the info box; restoring LAN reachability lets the
		// same button move on to auto-match.
		Driver.internetReachability = NetworkReachability.NotReachable;
		Run("click ButtonQuickRace");
		Assert.Equal("No internet connection", Find<InfoBox>().textObject.text);
		Assert.Equal("MultiplayerStart", Driver.sceneName);

		Driver.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Run("click ButtonQuickRace");
		Assert.Equal("MultiplayerAutoMatch", Driver.sceneName);
	}

	[Fact]
	public void AutoMatch_MaxPlayersNeverBelowMin()
	{
		// Min is set to 4 before max is set to 2, so this checks that a max below min is pulled up
		// to min: the slider ends at 4 and both labels read 4.
		Run("scene MultiplayerAutoMatch", "set minPlayersSlider 4", "set maxPlayersSlider 2");
		MAutoMatchGameController c = Find<MAutoMatchGameController>();
		Assert.Equal(4f, c.maxPlayersSlider.value);
		Assert.Equal("Max. players : ( 4 )", c.currentMaxPlayers.text);
		Assert.Equal("Min. players : ( 4 )", c.currentMinPlayers.text);
	}

	[Theory]
	[InlineData("MultiplayerStart")]
	[InlineData("Player")]
	[InlineData("Paint")]
	public void Invitation_ShowsBox_AcceptJoinsRoom(string scene)
	{
		Run("scene " + scene);
		Peer p = NewPeer();
		// The peer opens a room by invitation while the game sits on one of three scenes; the game
		// must show an InvitationBox, and accepting must bring both into the room with the game on
		// the exchange-data scene.
		p.Client.CreateWithInvitationScreen(1, 3, p);
		Until(() => Find<InvitationBox>() != null);
		Run("click ButtonAccept");
		Until(() => p.Connected && Driver.sceneName == Scenes.ExchangeData);
	}

	[Theory]
	[InlineData(9972, "MapSelect")]
	[InlineData(99999, "Update your game")]
	public void Exchange_SharesNicknamesAndColours_ChecksVersion(int peerVersion, string result)
	{
		// These prefs make up the game's own exchange message; the expected E# string below joins
		// nickname, the nine colour numbers in front, middle, back order, and 9972 with bars.
		PlayerPrefs.SetString("nickname", "Ann");
		PlayerPrefs.SetString("vehicle", "car");
		PlayerPrefs.SetString("CarPainted", "true");
		PlayerPrefs.SetString("CarColorFront", "1,2,3");
		PlayerPrefs.SetString("CarColorMiddle", "4,5,6");
		PlayerPrefs.SetString("CarColorBack", "7,8,9");
		Run("scene MultiplayerAutoMatch", "click ButtonLaunch");
		Peer p = NewPeer();
		p.Client.CreateQuickGame(1, 1, p);
		Until(() => p.Connected && Driver.sceneName == Scenes.ExchangeData);
		// Either outcome ends the Until: MapSelect when the versions agree, an info box when the
		// peer's version is 99999.
		Run("wait 0.1");
		p.Send("E#" + p.Id + "|Bob|" + peerVersion);
		Until(() => Driver.sceneName == "MapSelect" || Find<InfoBox>() != null);

		Assert.Contains("E#" + Me + "|Ann|1|2|3|4|5|6|7|8|9|9972", p.Got);
		// The peer's own E# message must also come back to it, relayed by the game.
		Assert.Contains("E#" + p.Id + "|Bob|" + peerVersion, p.Got);
		Assert.Equal(result, Driver.sceneName == "MapSelect" ? "MapSelect" : Find<InfoBox>().textObject.text);
		if (result == "MapSelect")
		{
			// Only on success are both entries checked; our entry is matched by prefix, so
			// anything after the colours is not pinned here.
			Assert.Equal(p.Id + "|Bob|" + peerVersion, GlobalStaticVariables.exchangeDatas[p.Id]);
			Assert.StartsWith(Me + "|Ann|1|2|3|4|5|6|7|8|9", GlobalStaticVariables.exchangeDatas[Me]);
		}
	}

	[Fact]
	public void MapPick_SendsChunksThatRebuildTheMap_AndOpensMatch()
	{
		Peer p = MapSelectRoom();
		// With the peer listed as having picked already, the 6.5-second wait must end with the
		// game's map list showing.
		GlobalStaticVariables.pIdAlreadySelectedMap.Add(p.Id);
		Run("wait 6.5");
		Assert.True(Obj("scrollView").activeSelf);
		MSelectPrefabController[] maps = UnityEngine.Object.FindObjectsOfType<MSelectPrefabController>();
		// Three maps are expected in the fresh data folder; picking Default-Map-2.trx must open
		// Match and make the game send the file as M# chunks followed by an O# message.
		Assert.Equal(3, maps.Length);
		maps.Single(m => m.fileName == "Default-Map-2.trx").ButtonSelect();
		Until(() => Driver.sceneName == "Match" && p.Got.Contains("O#"));

		// Chunk bodies after their two-character prefix, joined in arrival order, must equal the
		// file; with exactly two chunks and a first one of 400 characters, the file is split once,
		// after its first 400 characters.
		string[] chunks = p.Got.Where(m => m.StartsWith("M#")).Select(m => m.Substring(2)).ToArray();
		Assert.Equal(File.ReadAllText(Path.Combine(Driver.dataPath, "Default-Map-2.trx")), string.Concat(chunks));
		Assert.Equal(2, chunks.Length);
		Assert.Equal(400, chunks[0].Length);
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void MapSelectHost_IsFirstRoomMemberStillInData(bool peerHasData, bool gameHosts)
	{
		// peerFirst makes the peer's id sort before the game's; the game sends N# picker messages
		// only when the peer's data is removed, so the first room member still in the data hosts.
		Peer p = MapSelectRoom(peerFirst: true);
		if (!peerHasData) GlobalStaticVariables.exchangeDatas.Remove(p.Id);
		Run("wait 8");
		Assert.Equal(gameHosts, p.Got.Any(m => m.StartsWith("N#")));
	}

	[Fact]
	public void MapSelectPicker_RotatesOnSkip_NoOneTwiceInARow()
	{
		Peer p = MapSelectRoom();
		// Each round waits for the next N# announcement, checks the map list shows only for the
		// announced picker, and skips from that side: the game by clicking, the peer by sending
		// S#. After four skips, five announcements must exist with no id repeated back to back.
		for (int round = 1; round < 5; round++)
		{
			Until(() => p.Got.Count(m => m.StartsWith("N#")) == round);
			bool mine = p.Got.Last(m => m.StartsWith("N#")) == "N#" + Me;
			Assert.Equal(mine, Obj("scrollView").activeSelf);
			if (mine) Run("click ButtonSkip");
			else p.Send("S#");
		}
		Until(() => p.Got.Count(m => m.StartsWith("N#")) == 5);
		string[] picks = p.Got.Where(m => m.StartsWith("N#")).ToArray();
		for (int i = 1; i < picks.Length; i++) Assert.NotEqual(picks[i - 1], picks[i]);
	}

	[Theory]
	[InlineData(true, "MapSelect")]
	[InlineData(false, "Home")]
	public void DropCheck_RemovesPlayersWhoDoNotAnswer(bool peerAnswers, string scene)
	{
		Peer p = MapSelectRoom();
		p.Echo = peerAnswers;
		// p9999 has data but no client, so it can never answer and must be dropped either way; an
		// answering peer stays and the game keeps MapSelect, while a silent one is dropped too and
		// the game goes Home.
		GlobalStaticVariables.exchangeDatas["p9999"] = "p9999|Zed";
		if (peerAnswers) p.Send("C#" + p.Id);
		Run("wait 30");
		Assert.Equal(scene, Driver.sceneName);
		Assert.DoesNotContain("p9999", GlobalStaticVariables.exchangeDatas.Keys);
		Assert.Equal(peerAnswers, GlobalStaticVariables.exchangeDatas.ContainsKey(p.Id));
		Assert.Equal(peerAnswers, p.Got.Contains("C#" + p.Id));
	}

	[Fact]
	public void Exchange_NoOneAnswers_ConnectionFailedThenHome()
	{
		Run("scene MultiplayerAutoMatch", "click ButtonLaunch");
		Peer p = NewPeer();
		// With Echo off the peer never relays the game's E# message, so the exchange never
		// completes; up to 20 seconds are allowed for "Connection failed", and OK leads Home.
		p.Echo = false;
		p.Client.CreateQuickGame(1, 1, p);
		Until(() => p.Connected && Driver.sceneName == Scenes.ExchangeData);
		Until(() => Find<InfoBox>() != null, 20f);
		Assert.Equal("Connection failed", Find<InfoBox>().textObject.text);
		Run("click ButtonOk");
		Assert.Equal("Home", Driver.sceneName);
	}
}
