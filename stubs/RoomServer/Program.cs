// Room server: stands in for the Google Play Games real-time multiplayer service.
// It listens on the loopback address and speaks a line-based text protocol with the
// GooglePlayGames stand-in (stubs/GooglePlayGames/RealTimeClient.cs).
//
// Server -> client:
//   ID <pid>                       sent once on connect (ids are "p0001", "p0002", ...: sortable)
//   CONNECTED <pid> <pid> ...      the room is connected; all members, sorted by id
//   FAILED                         no room could be made (accept with no open invitation)
//   INVITATION <room> <inviterId>  another client's invitation room is offered to this client
//   MSG <senderId> <R|U> <base64>  a message of a member of the room
//   LEFT <pid>                     a member left the room
//   DISCONNECTED <pid>             a member lost its connection
//   LEFTOK                         our own leave is done
// Client -> server:
//   QUICK <minOpp> <maxOpp>        join or open a quick-game room
//   INVITE <minOpp> <maxOpp>       open an invitation room, offered to every other client
//   ACCEPT                         join the newest open room offered to this client
//   MSG <R|U> <base64>             relay to the other members (reliable and unreliable alike)
//   LEAVE                          leave the room (answered by LEFTOK)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class Client
{
    public string Id;
    public StreamWriter Writer;
    public Room Room;
    public readonly List<Room> Offers = new List<Room>();

    public void Send(string line)
    {
        try { Writer.Write(line + "\n"); Writer.Flush(); }
        catch (Exception) { } // the reader side notices the lost connection
    }
}

class Room
{
    public int Number;
    public bool Invitation;
    public int MinOpp, MaxOpp;
    public bool Connected;
    public readonly List<Client> Members = new List<Client>();

    public bool Open { get { return !Connected && Members.Count > 0 && Members.Count < MaxOpp + 1; } }
}

static class Program
{
    public const int DefaultPort = 47700;

    static readonly object Gate = new object();
    static readonly List<Client> Clients = new List<Client>();
    static readonly List<Room> Rooms = new List<Room>();
    static int clientCounter, roomCounter;

    static int Main(string[] args)
    {
        int port = DefaultPort;
        for (int i = 0; i < args.Length; i++)
        {
            if ((args[i] == "--port" || args[i] == "-p") && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
            {
                i++;
            }
            else
            {
                Console.Error.WriteLine("usage: RoomServer [--port N]   (default " + DefaultPort + ")");
                return 2;
            }
        }

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        try
        {
            listener.Start();
        }
        catch (SocketException e)
        {
            Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + e.Message);
            return 1;
        }
        Log("listening on 127.0.0.1:" + port);

        while (true)
        {
            TcpClient tcp = listener.AcceptTcpClient();
            Thread thread = new Thread(() => Serve(tcp));
            thread.IsBackground = true;
            thread.Start();
        }
    }

    static void Log(string text)
    {
        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
    }

    static void Serve(TcpClient tcp)
    {
        tcp.NoDelay = true;
        NetworkStream stream = tcp.GetStream();
        StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
        Client client = new Client { Writer = new StreamWriter(stream, new UTF8Encoding(false)) };

        lock (Gate)
        {
            client.Id = "p" + (++clientCounter).ToString("D4");
            Clients.Add(client);
            client.Send("ID " + client.Id);
            Log(client.Id + " connected");
        }

        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lock (Gate)
                {
                    Handle(client, line.TrimEnd('\r'));
                }
            }
        }
        catch (Exception) { }

        lock (Gate)
        {
            LeaveRoom(client, "DISCONNECTED");
            Clients.Remove(client);
            Log(client.Id + " disconnected");
        }
        tcp.Close();
    }

    static void Handle(Client client, string line)
    {
        string[] parts = line.Split(' ');
        switch (parts[0])
        {
            case "QUICK":
            case "INVITE":
            {
                int minOpp, maxOpp;
                if (parts.Length < 3 || !int.TryParse(parts[1], out minOpp) || !int.TryParse(parts[2], out maxOpp))
                {
                    Log(client.Id + " bad request: " + line);
                    return;
                }
                minOpp = Math.Max(1, minOpp);
                maxOpp = Math.Max(minOpp, maxOpp);
                LeaveRoom(client, "LEFT");
                if (parts[0] == "QUICK")
                {
                    QuickGame(client, minOpp, maxOpp);
                }
                else
                {
                    Invite(client, minOpp, maxOpp);
                }
                break;
            }
            case "ACCEPT":
                LeaveRoom(client, "LEFT");
                Accept(client);
                break;
            case "MSG":
                if (parts.Length >= 3 && client.Room != null && client.Room.Connected)
                {
                    Room room = client.Room;
                    string mode = parts[1];
                    string data = parts[2];
                    foreach (Client other in room.Members)
                    {
                        if (other != client)
                        {
                            other.Send("MSG " + client.Id + " " + mode + " " + data);
                        }
                    }
                    Log(client.Id + " -> room " + room.Number + " (" + mode + "): " + Preview(data));
                }
                break;
            case "LEAVE":
                LeaveRoom(client, "LEFT");
                client.Send("LEFTOK");
                Log(client.Id + " leave confirmed");
                break;
            default:
                Log(client.Id + " unknown request: " + line);
                break;
        }
    }

    static void QuickGame(Client client, int minOpp, int maxOpp)
    {
        // A waiting quick room is compatible when the narrowed limits still hold everyone.
        foreach (Room room in Rooms)
        {
            if (room.Invitation || room.Connected)
            {
                continue;
            }
            int newMin = Math.Max(room.MinOpp, minOpp);
            int newMax = Math.Min(room.MaxOpp, maxOpp);
            if (newMin <= newMax && room.Members.Count + 1 <= newMax + 1)
            {
                room.MinOpp = newMin;
                room.MaxOpp = newMax;
                Join(client, room);
                return;
            }
        }
        Room created = NewRoom(false, minOpp, maxOpp);
        Log("room " + created.Number + " quick game opened (" + minOpp + ".." + maxOpp + " opponents)");
        Join(client, created);
    }

    static void Invite(Client client, int minOpp, int maxOpp)
    {
        Room room = NewRoom(true, minOpp, maxOpp);
        Log("room " + room.Number + " invitation room opened by " + client.Id + " (" + minOpp + ".." + maxOpp + " opponents)");
        Join(client, room);
        foreach (Client other in Clients)
        {
            if (other != client)
            {
                other.Offers.RemoveAll(r => !r.Open || !Rooms.Contains(r));
                other.Offers.Add(room);
                other.Send("INVITATION " + room.Number + " " + client.Id);
                Log(other.Id + " invited to room " + room.Number);
            }
        }
    }

    static void Accept(Client client)
    {
        client.Offers.RemoveAll(r => !r.Open || !Rooms.Contains(r));
        if (client.Offers.Count == 0)
        {
            client.Send("FAILED");
            Log(client.Id + " accept failed: no open invitation");
            return;
        }
        Room room = client.Offers[client.Offers.Count - 1];
        client.Offers.Remove(room);
        Join(client, room);
    }

    static Room NewRoom(bool invitation, int minOpp, int maxOpp)
    {
        Room room = new Room { Number = ++roomCounter, Invitation = invitation, MinOpp = minOpp, MaxOpp = maxOpp };
        Rooms.Add(room);
        return room;
    }

    static void Join(Client client, Room room)
    {
        room.Members.Add(client);
        client.Room = room;
        Log(client.Id + " joined room " + room.Number + " (" + room.Members.Count + "/" + (room.MinOpp + 1) + ".." + (room.MaxOpp + 1) + ")");
        if (room.Members.Count >= room.MinOpp + 1)
        {
            room.Connected = true;
            string members = string.Join(" ", room.Members.Select(m => m.Id).OrderBy(id => id, StringComparer.Ordinal));
            foreach (Client member in room.Members)
            {
                member.Send("CONNECTED " + members);
            }
            Log("room " + room.Number + " connected: " + members);
        }
    }

    /// <summary>
    /// Takes the client out of its room; the others of a connected room hear it as word (LEFT or
    /// DISCONNECTED). An empty room is closed.
    /// </summary>
    static void LeaveRoom(Client client, string word)
    {
        Room room = client.Room;
        if (room == null)
        {
            return;
        }
        room.Members.Remove(client);
        client.Room = null;
        if (room.Connected)
        {
            foreach (Client other in room.Members)
            {
                other.Send(word + " " + client.Id);
            }
        }
        Log(client.Id + (word == "LEFT" ? " left" : " dropped from") + " room " + room.Number);
        if (room.Members.Count == 0)
        {
            Rooms.Remove(room);
            Log("room " + room.Number + " closed");
        }
    }

    static string Preview(string base64)
    {
        string text;
        try { text = Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
        catch (FormatException) { return "(not base64)"; }
        return text.Length > 60 ? text.Substring(0, 60) + "..." : text;
    }
}
