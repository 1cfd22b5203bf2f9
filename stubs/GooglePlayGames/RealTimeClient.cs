// Stand-in for Google Play Games real-time multiplayer: the real-time client. It talks to the room
// server (stubs/RoomServer) over TCP with one text line per request or event (the protocol is
// described at the top of stubs/RoomServer/Program.cs). A background thread reads the server's
// lines; every callback reaches the game on the engine's main thread through UnityEngine.Driver.Post.
// With the server out of reach, an operation gives up after about a second: a room request then
// answers OnRoomConnected(false), and sends do nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class RealTimeClient
    {
        private const int TimeoutMs = 1000;
        private const int RetryMs = 3000;
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private class Connection
        {
            public int Generation;
            public TcpClient Tcp;
            public StreamWriter Writer;
            public string SelfId;
        }

        private enum RoomState { None, Pending, Connected, Leaving }

        private readonly object connectLock = new object();
        private volatile Connection current;
        private int generations;
        private DateTime lastFailure = DateTime.MinValue;
        private Timer retryTimer;

        // Main-thread state.
        private RoomState state = RoomState.None;
        private int roomGeneration;
        private RealTimeMultiplayerListener listener;
        private readonly List<Participant> participants = new List<Participant>();

        /// <summary>Gets each invitation (on the main thread).</summary>
        public Action<Invitation> InvitationHandler;

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, RealTimeMultiplayerListener roomListener)
        {
            RequestRoom("QUICK " + minOpponents + " " + maxOpponents, roomListener);
        }

        /// <summary>Opens a room that the room server offers to every other connected player.</summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, RealTimeMultiplayerListener roomListener)
        {
            // No screen appears here, and the counts go to the room server as given; Play Games'
            // own call shows a screen where the player picks whom to invite.
            RequestRoom("INVITE " + minOpponents + " " + maxOpponents, roomListener);
        }

        /// <summary>Joins the newest open room we were invited to; none -> OnRoomConnected(false).</summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener roomListener)
        {
            // No inbox screen appears here, and the server picks the newest invitation; Play
            // Games' own call opens the inbox so that the player chooses an invitation.
            RequestRoom("ACCEPT", roomListener);
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            if (state != RoomState.Connected || data == null)
            {
                return;
            }
            Send("MSG " + (reliable ? "R" : "U") + " " + Convert.ToBase64String(data));
        }

        public void SendMessageToAll(bool reliable, string text)
        {
            SendMessageToAll(reliable, Utf8.GetBytes(text ?? string.Empty));
        }

        /// <summary>The members of the connected room, ourselves included, sorted by id.</summary>
        public List<Participant> GetConnectedParticipants()
        {
            return state == RoomState.Connected ? new List<Participant>(participants) : new List<Participant>();
        }

        /// <summary>Ourselves (the id the room server gave), or null before the first connection.</summary>
        public Participant GetSelf()
        {
            Connection c = current;
            return c == null ? null : new Participant(c.SelfId);
        }

        public bool IsRoomConnected()
        {
            return state == RoomState.Connected;
        }

        /// <summary>Leaves the room (answered by OnLeftRoom); does nothing without a room.</summary>
        public void LeaveRoom()
        {
            if (state == RoomState.None || state == RoomState.Leaving)
            {
                return;
            }
            state = RoomState.Leaving;
            participants.Clear();
            if (!Send("LEAVE"))
            {
                state = RoomState.None;
                RealTimeMultiplayerListener l = listener;
                Post(() => { if (l != null) l.OnLeftRoom(); });
            }
        }

        /// <summary>True when the room server answers (connects at once if needed, waits at most about a second).</summary>
        public bool IsServerReachable()
        {
            return EnsureConnected();
        }

        /// <summary>Keeps trying to connect in the background (so that invitations can arrive).</summary>
        public void StartBackgroundConnect()
        {
            lock (connectLock)
            {
                if (retryTimer == null)
                {
                    retryTimer = new Timer(_ => { if (current == null) EnsureConnected(); }, null, 0, RetryMs);
                }
            }
        }

        /// <summary>Closes the connection to the room server (as a lost connection would).</summary>
        public void Disconnect()
        {
            lock (connectLock)
            {
                if (retryTimer != null)
                {
                    retryTimer.Dispose();
                    retryTimer = null;
                }
                Connection c = current;
                if (c != null)
                {
                    c.Tcp.Close();
                }
            }
        }

        private void RequestRoom(string request, RealTimeMultiplayerListener roomListener)
        {
            listener = roomListener;
            participants.Clear();
            if (!EnsureConnected() || !Send(request))
            {
                state = RoomState.None;
                Post(() => { if (roomListener != null) roomListener.OnRoomConnected(false); });
                return;
            }
            // This stub reports no setup progress while the room forms, unlike Play Games, which
            // calls the listener's OnRoomSetupProgress during that time.
            state = RoomState.Pending;
            roomGeneration = current != null ? current.Generation : -1;
        }

        private bool EnsureConnected()
        {
            lock (connectLock)
            {
                if (current != null)
                {
                    return true;
                }
                if ((DateTime.UtcNow - lastFailure).TotalMilliseconds < TimeoutMs / 2)
                {
                    return false;
                }
                TcpClient tcp = new TcpClient();
                try
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    tcp.NoDelay = true;
                    Task connecting = tcp.ConnectAsync(PlayGamesPlatform.ServerHost, PlayGamesPlatform.ServerPort);
                    if (!connecting.Wait(TimeoutMs))
                    {
                        throw new TimeoutException();
                    }
                    NetworkStream stream = tcp.GetStream();
                    stream.ReadTimeout = Math.Max(50, TimeoutMs - (int)watch.ElapsedMilliseconds);
                    StreamReader reader = new StreamReader(stream, Utf8);
                    string first = reader.ReadLine();
                    if (first == null || !first.StartsWith("ID "))
                    {
                        throw new IOException("no participant id");
                    }
                    stream.ReadTimeout = Timeout.Infinite;

                    Connection c = new Connection();
                    c.Generation = ++generations;
                    c.Tcp = tcp;
                    c.Writer = new StreamWriter(stream, Utf8);
                    c.SelfId = first.Substring(3).Trim();
                    current = c;

                    Thread thread = new Thread(() => ReadLoop(c, reader));
                    thread.IsBackground = true;
                    thread.Name = "room server reader";
                    thread.Start();
                    Post(() => UnityEngine.Driver.Report("Play Games: connected to the room server as " + c.SelfId));
                    return true;
                }
                catch (Exception)
                {
                    tcp.Close();
                    lastFailure = DateTime.UtcNow;
                    return false;
                }
            }
        }

        private bool Send(string line)
        {
            Connection c = current;
            if (c == null)
            {
                return false;
            }
            lock (c)
            {
                try
                {
                    c.Writer.Write(line + "\n");
                    c.Writer.Flush();
                    return true;
                }
                catch (Exception)
                {
                    c.Tcp.Close(); // the reader thread reports the loss
                    return false;
                }
            }
        }

        private void ReadLoop(Connection c, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Dispatch(c.Generation, line);
                }
            }
            catch (Exception)
            {
            }
            lock (connectLock)
            {
                c.Tcp.Close();
                if (current == c)
                {
                    current = null;
                }
            }
            Post(() => ConnectionLost(c));
        }

        /// <summary>Runs on the reader thread: turns one server line into a main-thread callback.</summary>
        private void Dispatch(int generation, string line)
        {
            string[] parts = line.Split(' ');
            switch (parts[0])
            {
                case "CONNECTED":
                    Post(() =>
                    {
                        if (state != RoomState.Pending || roomGeneration != generation)
                        {
                            return;
                        }
                        participants.Clear();
                        for (int i = 1; i < parts.Length; i++)
                        {
                            participants.Add(new Participant(parts[i]));
                        }
                        participants.Sort();
                        state = RoomState.Connected;
                        if (listener != null) listener.OnRoomConnected(true);
                    });
                    break;
                case "FAILED":
                    Post(() =>
                    {
                        if (state != RoomState.Pending || roomGeneration != generation)
                        {
                            return;
                        }
                        state = RoomState.None;
                        if (listener != null) listener.OnRoomConnected(false);
                    });
                    break;
                case "INVITATION":
                    if (parts.Length >= 3)
                    {
                        Invitation invitation = new Invitation(parts[1], parts[2]);
                        Post(() => { if (InvitationHandler != null) InvitationHandler(invitation); });
                    }
                    break;
                case "MSG":
                    if (parts.Length >= 4)
                    {
                        byte[] data;
                        try { data = Convert.FromBase64String(parts[3]); }
                        catch (FormatException) { break; }
                        Post(() =>
                        {
                            if (state == RoomState.Connected && roomGeneration == generation && listener != null)
                            {
                                listener.OnRealTimeMessageReceived(parts[2] == "R", parts[1], data);
                            }
                        });
                    }
                    break;
                case "LEFT":
                case "DISCONNECTED":
                    if (parts.Length >= 2)
                    {
                        Post(() =>
                        {
                            if (state != RoomState.Connected || roomGeneration != generation)
                            {
                                return;
                            }
                            Participant gone = participants.Find(p => p.ParticipantId == parts[1]);
                            if (gone == null)
                            {
                                return;
                            }
                            participants.Remove(gone);
                            if (listener == null) return;
                            if (parts[0] == "LEFT") listener.OnParticipantLeft(gone);
                            else listener.OnPeersDisconnected(new string[] { gone.ParticipantId });
                        });
                    }
                    break;
                case "LEFTOK":
                    Post(() =>
                    {
                        if (state != RoomState.Leaving || roomGeneration != generation)
                        {
                            return;
                        }
                        state = RoomState.None;
                        if (listener != null) listener.OnLeftRoom();
                    });
                    break;
            }
        }

        /// <summary>Main thread: the connection is gone, and with it any room made through it.</summary>
        private void ConnectionLost(Connection c)
        {
            UnityEngine.Driver.Report("Play Games: connection to the room server lost");
            if (state == RoomState.None || roomGeneration != c.Generation)
            {
                return;
            }
            RoomState was = state;
            state = RoomState.None;
            participants.Clear();
            if (listener == null)
            {
                return;
            }
            if (was == RoomState.Pending)
            {
                listener.OnRoomConnected(false);
            }
            else
            {
                listener.OnLeftRoom();
            }
        }

        private static void Post(Action action)
        {
            UnityEngine.Driver.Post(action);
        }
    }
}
