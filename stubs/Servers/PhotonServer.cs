// Stand-in for the Photon server (master and game server) the PUN client talks to: a plain relay on
// 127.0.0.1, not a rebuilt Photon. TCP, one JSON object per line. It keeps the lobby and rooms (open,
// visible, max players, the properties listed for the lobby), room and player properties, relays
// events (RPCs, view serialization, ownership) between the clients of a room with an event buffer
// replayed to late joiners, picks and hands on the master client and gives the server time.
// Property and event values are passed on as the client encoded them (see stubs/Photon/PunWire.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
    public class PhotonServer : IDisposable
    {
        #region Types

        class Room
        {
            public string Name;
            public int MaxPlayers, NextActor = 1, Master;
            public bool IsOpen = true, IsVisible = true, CleanupCacheOnLeave = true;
            public JsonObject Props = new JsonObject();
            public HashSet<string> LobbyProps = new HashSet<string>();
            public SortedDictionary<int, Peer> Players = new SortedDictionary<int, Peer>();
            public List<(int actor, string line)> Buffer = new List<(int, string)>();
            public bool IsFull { get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; } }
        }

        class Peer
        {
            public TcpClient Tcp;
            public string UserId = "", NickName = "";
            public Room Room;
            public int Actor;
            /// <summary>
            /// Being in the lobby only sets this flag, and no room list is ever sent to lobby peers
            /// in this stub, unlike Photon, which sends room list updates to clients in the lobby.
            /// </summary>
            public bool InLobby;
            public JsonObject Props = new JsonObject();
            public readonly BlockingCollection<string> Outbox = new BlockingCollection<string>();

            public void Send(JsonObject msg) { Send(msg.ToJsonString()); }
            public void Send(string line)
            {
                try { Outbox.Add(line); } catch (InvalidOperationException) { }
            }
            public void Close()
            {
                Outbox.CompleteAdding();
                try { Tcp.Close(); } catch { }
            }
        }

        #endregion

        readonly int port;
        readonly object gate = new object();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        readonly List<Peer> peers = new List<Peer>();
        TcpListener listener;
        volatile bool running;

        public int Port { get; private set; }

        public PhotonServer(int port)
        {
            this.port = port;
        }

        #region Connections

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "PhotonServer" }.Start();
        }

        public void Dispose()
        {
            running = false;
            try { listener?.Stop(); } catch { }
            Peer[] all;
            lock (gate)
            {
                all = peers.ToArray();
                peers.Clear();
                rooms.Clear();
            }
            foreach (Peer p in all)
                p.Close();
        }

        void AcceptLoop()
        {
            while (running)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch { break; }
                tcp.NoDelay = true;
                Peer peer = new Peer { Tcp = tcp };
                lock (gate)
                    peers.Add(peer);
                new Thread(() => ReadLoop(peer)) { IsBackground = true }.Start();
                new Thread(() => WriteLoop(peer)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// A client that goes quiet stays in its room until its TCP connection closes or fails,
        /// unlike Photon, which also drops a peer after a timeout without traffic.
        /// </summary>
        void ReadLoop(Peer peer)
        {
            try
            {
                StreamReader reader = new StreamReader(peer.Tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JsonObject msg = JsonNode.Parse(line) as JsonObject;
                    if (msg != null)
                        lock (gate)
                            Handle(peer, msg);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is System.Text.Json.JsonException) { }
            lock (gate)
            {
                if (peer.Room != null)
                    Leave(peer);
                peers.Remove(peer);
            }
            peer.Close();
        }

        void WriteLoop(Peer peer)
        {
            try
            {
                StreamWriter writer = new StreamWriter(peer.Tcp.GetStream(), new UTF8Encoding(false));
                foreach (string line in peer.Outbox.GetConsumingEnumerable())
                {
                    writer.Write(line);
                    writer.Write('\n');
                    if (peer.Outbox.Count == 0)
                        writer.Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Server time in this stub is milliseconds since this server started, held in a long,
        /// unlike Photon's server timestamp, which is a 32-bit millisecond count that wraps around.
        /// </summary>
        long Now { get { return clock.ElapsedMilliseconds; } }

        void Handle(Peer peer, JsonObject msg)
        {
            switch ((string)msg["op"])
            {
                case "hello":
                    peer.NickName = (string)msg["nick"] ?? "";
                    peer.UserId = string.IsNullOrEmpty((string)msg["uid"]) ? Guid.NewGuid().ToString() : (string)msg["uid"];
                    peer.Send(new JsonObject { ["op"] = "welcome", ["uid"] = peer.UserId, ["s"] = Now });
                    break;
                case "joinLobby":
                    peer.InLobby = true;
                    peer.Send(new JsonObject { ["op"] = "joinedLobby" });
                    break;
                case "leaveLobby":
                    peer.InLobby = false;
                    peer.Send(new JsonObject { ["op"] = "leftLobby" });
                    break;
                case "create":
                    CreateRoom(peer, msg);
                    break;
                case "join":
                    JoinRoom(peer, msg);
                    break;
                case "random":
                    JoinRandomRoom(peer, msg);
                    break;
                case "leave":
                    if (peer.Room != null)
                        Leave(peer);
                    peer.Send(new JsonObject { ["op"] = "leftRoom" });
                    break;
                case "props":
                    SetProperties(peer, msg);
                    break;
                case "room":
                    SetRoomState(peer, msg);
                    break;
                case "ev":
                    RaiseEvent(peer, msg);
                    break;
            }
        }

        void Fail(Peer peer, string kind, short code, string message)
        {
            peer.Send(new JsonObject { ["op"] = "failed", ["kind"] = kind, ["code"] = code, ["msg"] = message });
        }

        void CreateRoom(Peer peer, JsonObject msg)
        {
            string name = (string)msg["name"];
            if (string.IsNullOrEmpty(name))
                name = Guid.NewGuid().ToString();
            if (peer.Room != null || rooms.ContainsKey(name))
            {
                Fail(peer, "create", 32766, "A game with the specified id already exist.");
                return;
            }
            Room room = new Room
            {
                Name = name,
                MaxPlayers = (int?)msg["max"] ?? 0,
                IsOpen = (bool?)msg["open"] ?? true,
                IsVisible = (bool?)msg["visible"] ?? true,
                CleanupCacheOnLeave = (bool?)msg["cleanup"] ?? true,
            };
            Merge(room.Props, msg["props"] as JsonObject);
            if (msg["lobby"] is JsonArray lobby)
                foreach (JsonNode key in lobby)
                    room.LobbyProps.Add((string)key);
            rooms[name] = room;
            Join(peer, room, true, msg["actorProps"] as JsonObject);
        }

        void JoinRoom(Peer peer, JsonObject msg)
        {
            Room room;
            if (peer.Room != null || !rooms.TryGetValue((string)msg["name"] ?? "", out room))
                Fail(peer, "join", 32758, "Game does not exist");
            else if (!room.IsOpen)
                Fail(peer, "join", 32764, "Game closed");
            else if (room.IsFull)
                Fail(peer, "join", 32765, "Game full");
            else
                Join(peer, room, false, msg["actorProps"] as JsonObject);
        }

        void JoinRandomRoom(Peer peer, JsonObject msg)
        {
            int max = (int?)msg["max"] ?? 0;
            JsonObject expected = msg["expected"] as JsonObject ?? new JsonObject();
            // Only open, visible rooms with a free seat match, and only on the properties the room
            // lists for the lobby.
            Room room = peer.Room != null ? null : rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
                && (max == 0 || r.MaxPlayers == max)
                && expected.All(kv => r.LobbyProps.Contains(kv.Key) && JsonNode.DeepEquals(r.Props[kv.Key], kv.Value)));
            if (room == null)
                Fail(peer, "random", 32760, "No match found");
            else
                Join(peer, room, false, msg["actorProps"] as JsonObject);
        }

        void Join(Peer peer, Room room, bool created, JsonObject actorProps)
        {
            peer.InLobby = false;
            peer.Room = room;
            peer.Actor = room.NextActor++;
            peer.Props = new JsonObject();
            Merge(peer.Props, actorProps);
            room.Players[peer.Actor] = peer;
            if (room.Master == 0)
                room.Master = peer.Actor;

            JsonArray players = new JsonArray();
            foreach (Peer p in room.Players.Values)
                players.Add(PlayerJson(p));
            JsonArray lobby = new JsonArray();
            foreach (string key in room.LobbyProps)
                lobby.Add(key);
            peer.Send(new JsonObject
            {
                ["op"] = "joined", ["created"] = created, ["actor"] = peer.Actor, ["name"] = room.Name,
                ["max"] = room.MaxPlayers, ["open"] = room.IsOpen, ["visible"] = room.IsVisible,
                ["master"] = room.Master, ["props"] = room.Props.DeepClone(), ["lobby"] = lobby, ["players"] = players,
            });
            ToRoom(room, new JsonObject { ["op"] = "entered", ["player"] = PlayerJson(peer) }, peer);
            foreach (var buffered in room.Buffer)
                peer.Send(buffered.line);
        }

        void Leave(Peer peer)
        {
            Room room = peer.Room;
            room.Players.Remove(peer.Actor);
            peer.Room = null;
            if (room.Players.Count == 0)
            {
                rooms.Remove(room.Name);
                return;
            }
            if (room.Master == peer.Actor)
                room.Master = room.Players.Keys.First();
            if (room.CleanupCacheOnLeave)
                room.Buffer.RemoveAll(b => b.actor == peer.Actor);
            ToRoom(room, new JsonObject { ["op"] = "left", ["actor"] = peer.Actor, ["master"] = room.Master }, null);
        }

        /// <summary>
        /// The changes are applied with no check of expected values, unlike Photon, which can
        /// refuse a property change when the expected current values given with it do not match.
        /// </summary>
        void SetProperties(Peer peer, JsonObject msg)
        {
            Room room = peer.Room;
            if (room == null)
                return;
            int target = (int?)msg["target"] ?? 0;
            JsonObject changed = msg["props"] as JsonObject ?? new JsonObject();
            if (target == 0)
                Merge(room.Props, changed);
            else if (room.Players.TryGetValue(target, out Peer player))
                Merge(player.Props, changed);
            else
                return;
            ToRoom(room, new JsonObject { ["op"] = "props", ["target"] = target, ["from"] = peer.Actor, ["props"] = changed.DeepClone() }, null);
        }

        void SetRoomState(Peer peer, JsonObject msg)
        {
            Room room = peer.Room;
            if (room == null)
                return;
            room.IsOpen = (bool?)msg["open"] ?? room.IsOpen;
            room.IsVisible = (bool?)msg["visible"] ?? room.IsVisible;
            ToRoom(room, new JsonObject { ["op"] = "room", ["open"] = room.IsOpen, ["visible"] = room.IsVisible }, peer);
        }

        // Receivers: "all" (the sender too), "others", "master", or one actor number.
        void RaiseEvent(Peer peer, JsonObject msg)
        {
            Room room = peer.Room;
            if (room == null)
                return;
            string line = new JsonObject
            {
                ["op"] = "ev", ["code"] = (string)msg["code"], ["from"] = peer.Actor, ["s"] = Now, ["data"] = msg["data"]?.DeepClone(),
            }.ToJsonString();
            if ((bool?)msg["cache"] == true)
                room.Buffer.Add((peer.Actor, line));

            JsonNode rc = msg["rc"];
            string group = rc is JsonValue v && v.TryGetValue(out string s) ? s : "";
            int actor = group == "master" ? room.Master : group == "" ? (int?)rc ?? 0 : 0;
            foreach (Peer p in room.Players.Values)
                if (group == "all" || (group == "others" && p != peer) || p.Actor == actor)
                    p.Send(line);
        }

        #endregion

        #region Helpers

        static JsonObject PlayerJson(Peer p)
        {
            return new JsonObject { ["actor"] = p.Actor, ["nick"] = p.NickName, ["uid"] = p.UserId, ["props"] = p.Props.DeepClone() };
        }

        static void ToRoom(Room room, JsonObject msg, Peer except)
        {
            string line = msg.ToJsonString();
            foreach (Peer p in room.Players.Values)
                if (p != except)
                    p.Send(line);
        }

        // A null value removes the key, as Photon does.
        static void Merge(JsonObject into, JsonObject changed)
        {
            if (changed == null)
                return;
            foreach (var kv in changed)
            {
                if (kv.Value == null)
                    into.Remove(kv.Key);
                else
                    into[kv.Key] = kv.Value.DeepClone();
            }
        }

        #endregion
    }
}
