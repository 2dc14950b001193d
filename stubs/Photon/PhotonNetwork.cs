// Stand-in for PUN 2's PhotonNetwork: offline mode with a local room as PUN does it (callbacks at
// once), and online play through the Photon server stand-in at GAME_PHOTON_ADDRESS (default
// 127.0.0.1:5055): lobby, rooms, properties, RPCs, view serialization, ownership, master client and
// server time. Online callbacks are delivered on the main thread from Engine.OnFrame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        enum State { Disconnected, Connecting, OnMaster, InLobby, Joining, InRoom, Leaving }

        #region Connection

        class Connection
        {
            TcpClient tcp;
            StreamWriter writer;
            public volatile bool Closed;
            public long HelloAt;

            public void Run(string host, int port, string nick)
            {
                try
                {
                    tcp = new TcpClient { NoDelay = true };
                    tcp.Connect(host, port);
                    if (Closed) { tcp.Close(); return; }
                    writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false));
                    HelloAt = clock.ElapsedMilliseconds;
                    Send(new JsonObject { ["op"] = "hello", ["nick"] = nick });
                }
                catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException)
                {
                    if (!Closed) inbox.Enqueue((this, new JsonObject { ["op"] = "_failed" }));
                    return;
                }
                try
                {
                    StreamReader reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        if (JsonNode.Parse(line) is JsonObject msg)
                        {
                            msg["_t"] = clock.ElapsedMilliseconds;
                            inbox.Enqueue((this, msg));
                        }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
                if (!Closed) inbox.Enqueue((this, new JsonObject { ["op"] = "_closed" }));
            }

            public void Send(JsonObject msg)
            {
                if (Closed || writer == null) return;
                try
                {
                    lock (this)
                    {
                        writer.Write(msg.ToJsonString());
                        writer.Write('\n');
                        writer.Flush();
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            }

            public void Close()
            {
                Closed = true;
                try { tcp?.Close(); } catch { }
            }
        }

        static readonly ConcurrentQueue<(Connection conn, JsonObject msg)> inbox = new ConcurrentQueue<(Connection, JsonObject)>();
        static readonly Queue<Action> deferred = new Queue<Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly List<object> targets = new List<object>();
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly Dictionary<Type, List<MethodInfo>> rpcMethods = new Dictionary<Type, List<MethodInfo>>();
        /// <summary>
        /// The send interval is fixed at 0.1 s (ten sends a second) and measured in unscaled time.
        /// PUN's SerializationRate has the same default but can be changed, and sends are also
        /// skipped for a view that is not set to synchronize.
        /// </summary>
        const float SerializationInterval = 0.1f;

        static Connection conn;
        static State state;
        static bool offlineMode, lobbyBeforeJoin, timeSynced;
        static Room room;
        static Player localPlayer;
        static long timeOffset;
        static int timeFrame = -1;
        static double frameTime;
        static float serializeTimer;

        static PhotonNetwork()
        {
            UnityEngine.Engine.OnReset += ResetAll;
            ResetAll();
        }

        static void ResetAll()
        {
            conn?.Close();
            conn = null;
            room = null;
            state = State.Disconnected;
            offlineMode = timeSynced = false;
            targets.Clear();
            views.Clear();
            deferred.Clear();
            while (inbox.TryDequeue(out _)) { }
            localPlayer = new Player("", -1, true, null) { OnServer = true };
            timeFrame = -1;
            serializeTimer = 0f;
            UnityEngine.Engine.OnFrame -= Pump;
            UnityEngine.Engine.OnFrame += Pump;
        }

        #endregion

        #region Public API

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                if (value == offlineMode)
                    return;
                if (value && state != State.Disconnected)
                {
                    Debug.LogError("Can't start OFFLINE mode while connected!");
                    return;
                }
                offlineMode = value;
                if (value)
                {
                    localPlayer.ActorNumber = -1;
                    Raise(t => t.OnConnectedToMaster());
                }
                else
                {
                    bool wasInRoom = room != null;
                    CleanupRoom();
                    if (wasInRoom)
                        Raise(t => t.OnLeftRoom());
                }
            }
        }

        public static bool IsConnected { get { return offlineMode || state != State.Disconnected; } }
        public static bool IsConnectedAndReady { get { return offlineMode || state == State.OnMaster || state == State.InLobby || state == State.InRoom; } }
        public static bool InLobby { get { return !offlineMode && state == State.InLobby; } }
        public static bool InRoom { get { return room != null && (offlineMode || state == State.InRoom); } }
        public static Room CurrentRoom { get { return room; } }
        public static Player LocalPlayer { get { return localPlayer; } }
        public static string NickName { get { return localPlayer.NickName; } set { localPlayer.NickName = value; } }
        public static Player MasterClient { get { return room?.GetPlayer(room.MasterClientId); } }
        public static bool IsMasterClient { get { return offlineMode || (room != null && room.MasterClientId == localPlayer.ActorNumber); } }

        public static Player[] PlayerList
        {
            get { return room == null ? new Player[0] : room.Players.Values.OrderBy(p => p.ActorNumber).ToArray(); }
        }

        // Server time in seconds (the same on every client of the server); offline, the local clock.
        public static double Time
        {
            get
            {
                if (UnityEngine.Time.frameCount != timeFrame)
                {
                    timeFrame = UnityEngine.Time.frameCount;
                    frameTime = offlineMode || !timeSynced ? UnityEngine.Time.realtimeSinceStartup : (clock.ElapsedMilliseconds + timeOffset) / 1000.0;
                }
                return frameTime;
            }
        }

        public static void AddCallbackTarget(object target)
        {
            if (!targets.Contains(target))
                targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            targets.Remove(target);
        }

        /// <summary>
        /// No PhotonServerSettings, AppId or region takes part. The host and port come from the
        /// address alone, and a port that cannot be read as a number makes int.Parse throw.
        /// </summary>
        public static bool ConnectUsingSettings()
        {
            if (state != State.Disconnected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
                return false;
            }
            if (offlineMode)
            {
                OfflineMode = false;
                Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            }
            string address = Environment.GetEnvironmentVariable("GAME_PHOTON_ADDRESS");
            if (string.IsNullOrEmpty(address))
                address = "127.0.0.1:5055";
            int colon = address.LastIndexOf(':');
            string host = colon < 0 ? address : address.Substring(0, colon);
            int port = colon < 0 ? 5055 : int.Parse(address.Substring(colon + 1));
            string nick = localPlayer.NickName ?? "";

            Connection c = new Connection();
            conn = c;
            state = State.Connecting;
            new Thread(() => c.Run(host, port, nick)) { IsBackground = true, Name = "PhotonClient" }.Start();
            return true;
        }

        public static void Disconnect()
        {
            if (offlineMode)
            {
                OfflineMode = false;
                Raise(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
                return;
            }
            if (conn == null)
                return;
            conn.Close();
            conn = null;
            state = State.Disconnected;
            // The room stays readable (though no longer "in room") until the disconnect is reported.
            deferred.Enqueue(() => { CleanupRoom(); Raise(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic)); });
        }

        public static bool JoinLobby()
        {
            if (offlineMode || state != State.OnMaster)
                return false;
            conn.Send(new JsonObject { ["op"] = "joinLobby" });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (offlineMode)
                return EnterOfflineRoom("CreateRoom", roomName, roomOptions);
            if (!ReadyForMatchmaking("CreateRoom"))
                return false;
            RoomOptions o = roomOptions ?? new RoomOptions();
            JsonArray lobby = new JsonArray();
            foreach (string key in o.CustomRoomPropertiesForLobby ?? new string[0])
                lobby.Add(key);
            BeginJoin(new JsonObject
            {
                ["op"] = "create", ["name"] = roomName ?? "", ["max"] = (int)o.MaxPlayers, ["open"] = o.IsOpen, ["visible"] = o.IsVisible,
                ["cleanup"] = o.CleanupCacheOnLeave, ["props"] = PunWire.WriteProps(o.CustomRoomProperties), ["lobby"] = lobby,
            });
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (offlineMode)
                return EnterOfflineRoom("JoinRoom", roomName, null);
            if (string.IsNullOrEmpty(roomName))
            {
                Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
                return false;
            }
            if (!ReadyForMatchmaking("JoinRoom"))
                return false;
            BeginJoin(new JsonObject { ["op"] = "join", ["name"] = roomName });
            return true;
        }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0)
        {
            if (offlineMode)
                return EnterOfflineRoom("JoinRandomRoom", "offline room", null);
            if (!ReadyForMatchmaking("JoinRandomRoom"))
                return false;
            BeginJoin(new JsonObject { ["op"] = "random", ["expected"] = PunWire.WriteProps(expectedCustomRoomProperties), ["max"] = (int)expectedMaxPlayers });
            return true;
        }

        /// <summary>
        /// becomeInactive is ignored in this stub, so a player always leaves for good. In PUN, true
        /// lets the player stay inactive in the room while the room's PlayerTtl allows, and rejoin
        /// later.
        /// </summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (offlineMode)
            {
                CleanupRoom();
                Raise(t => t.OnLeftRoom());
                if (offlineMode)
                    Raise(t => t.OnConnectedToMaster());
                return true;
            }
            if (room == null || state != State.InRoom)
            {
                Debug.LogWarning("PhotonNetwork.CurrentRoom is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
                return false;
            }
            state = State.Leaving;
            conn.Send(new JsonObject { ["op"] = "leave" });
            return true;
        }

        // The master client makes another client leave the room.
        public static bool CloseConnection(Player kickPlayer)
        {
            if (!IsMasterClient)
            {
                Debug.LogError("CloseConnection: Only the masterclient can kick another player.");
                return false;
            }
            if (kickPlayer == null || kickPlayer == localPlayer || room == null || room.IsOffline || !kickPlayer.OnServer)
                return false;
            SendEvent("close", kickPlayer.ActorNumber, false, null);
            return true;
        }

        #endregion

        #region Matchmaking

        static bool ReadyForMatchmaking(string operation)
        {
            if (state == State.OnMaster || state == State.InLobby)
                return true;
            Debug.LogError(operation + " failed. Client is not on the Master Server or not yet ready to call operations. State: " + state);
            return false;
        }

        static void BeginJoin(JsonObject msg)
        {
            msg["actorProps"] = PunWire.WriteProps(localPlayer.CustomProperties);
            lobbyBeforeJoin = state == State.InLobby;
            state = State.Joining;
            conn.Send(msg);
        }

        static bool EnterOfflineRoom(string operation, string roomName, RoomOptions options)
        {
            if (room != null)
            {
                Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            room = new Room(roomName, options) { IsOffline = true, MasterClientId = 1 };
            localPlayer.ActorNumber = 1;
            room.AddPlayer(localPlayer);
            Raise(t => t.OnCreatedRoom());
            Raise(t => t.OnJoinedRoom());
            return true;
        }

        static void CleanupRoom()
        {
            if (room != null)
                foreach (Player p in room.Players.Values)
                    p.RoomReference = null;
            room = null;
            localPlayer.ActorNumber = -1;
            foreach (PhotonView v in views.Values)
                if (v != null)
                    v.OwnerActorNr = 0;
        }

        static Player RemotePlayer(JsonNode node)
        {
            return new Player((string)node["nick"], (int)node["actor"], false, PunWire.ReadProps(node["props"])) { UserId = (string)node["uid"], OnServer = true };
        }

        #endregion

        #region Incoming

        static void Pump()
        {
            while (deferred.Count > 0)
                deferred.Dequeue()();
            while (inbox.TryDequeue(out var item))
            {
                if (item.conn != conn)
                    continue;
                try { Handle(item.msg); }
                catch (Exception e) { Debug.LogException(e); }
            }
            SerializeViews();
        }

        static void Handle(JsonObject m)
        {
            Connection c = conn;
            switch ((string)m["op"])
            {
                case "welcome":
                    localPlayer.UserId = (string)m["uid"];
                    long received = (long)m["_t"];
                    // Server time is set once from the hello/welcome round trip, with half of the
                    // round trip assumed for each direction, and is not refreshed afterwards.
                    // PUN's peer keeps correcting its server-time offset from later ping replies.
                    timeOffset = (long)m["s"] + (received - c.HelloAt) / 2 - received;
                    timeSynced = true;
                    state = State.OnMaster;
                    Raise(t => t.OnConnected());
                    if (conn == c && state == State.OnMaster)
                        Raise(t => t.OnConnectedToMaster());
                    break;
                case "_failed":
                case "_closed":
                    conn = null;
                    CleanupRoom();
                    state = State.Disconnected;
                    DisconnectCause cause = (string)m["op"] == "_failed" ? DisconnectCause.ExceptionOnConnect : DisconnectCause.DisconnectByServerLogic;
                    Raise(t => t.OnDisconnected(cause));
                    break;
                case "joinedLobby":
                    state = State.InLobby;
                    Raise(t => t.OnJoinedLobby());
                    break;
                case "leftLobby":
                    state = State.OnMaster;
                    Raise(t => t.OnLeftLobby());
                    break;
                case "joined":
                    Joined(m);
                    break;
                case "failed":
                    state = lobbyBeforeJoin ? State.InLobby : State.OnMaster;
                    short code = (short)m["code"];
                    string text = (string)m["msg"];
                    switch ((string)m["kind"])
                    {
                        case "create": Raise(t => t.OnCreateRoomFailed(code, text)); break;
                        case "join": Raise(t => t.OnJoinRoomFailed(code, text)); break;
                        default: Raise(t => t.OnJoinRandomFailed(code, text)); break;
                    }
                    break;
                case "leftRoom":
                    CleanupRoom();
                    state = State.OnMaster;
                    Raise(t => t.OnLeftRoom());
                    if (conn == c && state == State.OnMaster)
                        Raise(t => t.OnConnectedToMaster());
                    break;
                default:
                    if (room != null)
                        HandleInRoom(m);
                    break;
            }
        }

        static void Joined(JsonObject m)
        {
            Room r = new Room((string)m["name"], null) { MaxPlayers = (byte)(int)m["max"], MasterClientId = (int)m["master"] };
            r.SetState((bool)m["open"], (bool)m["visible"]);
            r.CustomProperties.MergeProperties(PunWire.ReadProps(m["props"]));
            r.LobbyProps = ((JsonArray)m["lobby"]).Select(k => (string)k).ToArray();
            localPlayer.ActorNumber = (int)m["actor"];
            foreach (JsonNode node in (JsonArray)m["players"])
            {
                Player p = (int)node["actor"] == localPlayer.ActorNumber ? localPlayer : RemotePlayer(node);
                r.Players[p.ActorNumber] = p;
                p.RoomReference = r;
            }
            room = r;
            state = State.InRoom;
            if ((bool)m["created"])
                Raise(t => t.OnCreatedRoom());
            Raise(t => t.OnJoinedRoom());
        }

        static void HandleInRoom(JsonObject m)
        {
            switch ((string)m["op"])
            {
                case "entered":
                    Player entered = RemotePlayer(m["player"]);
                    room.AddPlayer(entered);
                    Raise(t => t.OnPlayerEnteredRoom(entered));
                    break;
                case "left":
                    int actor = (int)m["actor"];
                    Player left = room.GetPlayer(actor);
                    room.Players.Remove(actor);
                    if (left != null)
                        left.RoomReference = null;
                    foreach (PhotonView v in views.Values)
                        if (v != null && v.OwnerActorNr == actor)
                            v.OwnerActorNr = 0;
                    int master = (int)m["master"];
                    if (master != room.MasterClientId)
                    {
                        room.MasterClientId = master;
                        Player newMaster = room.GetPlayer(master);
                        Raise(t => t.OnMasterClientSwitched(newMaster));
                    }
                    if (left != null)
                        Raise(t => t.OnPlayerLeftRoom(left));
                    break;
                case "props":
                    int target = (int)m["target"];
                    Hashtable changed = PunWire.ReadProps(m["props"]);
                    // this client's own change was merged when it was set; its echo only raises the
                    // callback, so a later local change is never undone by an older echo
                    bool own = (int)m["from"] == localPlayer.ActorNumber;
                    if (target == 0)
                    {
                        if (!own)
                            room.CustomProperties.MergeProperties(changed);
                        Raise(t => t.OnRoomPropertiesUpdate(changed));
                    }
                    else if (room.GetPlayer(target) is Player player)
                    {
                        if (!own)
                            player.CustomProperties.MergeProperties(changed);
                        Raise(t => t.OnPlayerPropertiesUpdate(player, changed));
                    }
                    break;
                case "room":
                    room.SetState((bool)m["open"], (bool)m["visible"]);
                    break;
                case "ev":
                    Player sender = room.GetPlayer((int)m["from"]);
                    double sent = (long)m["s"] / 1000.0;
                    JsonNode d = m["data"];
                    switch ((string)m["code"])
                    {
                        case "rpc": ExecuteRpc(FindView((int)d["view"]), (string)d["m"], (object[])PunWire.Read(d["args"]), sender, sent); break;
                        case "ser": ReadView(FindView((int)d["view"]), (object[])PunWire.Read(d["data"]), sender, sent); break;
                        case "own_req": OwnershipRequest(FindView((int)d["view"]), sender); break;
                        case "own": SetOwner(FindView((int)d["view"]), (int)d["owner"]); break;
                        case "close": if (sender != null && sender.IsMasterClient) LeaveRoom(); break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only targets that derive from MonoBehaviourPunCallbacks get these callbacks. PUN also
        /// calls plain objects that implement IConnectionCallbacks, IMatchmakingCallbacks,
        /// ILobbyCallbacks or IInRoomCallbacks, so such an object added through AddCallbackTarget
        /// is skipped here.
        /// </summary>
        internal static void Raise(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (object t in targets.ToArray())
                if (t is MonoBehaviourPunCallbacks cb && cb != null && targets.Contains(t))
                {
                    try { call(cb); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        static void RaiseOwnership(Action<IPunOwnershipCallbacks> call)
        {
            foreach (object t in targets.ToArray())
                if (t is IPunOwnershipCallbacks cb && !(t is UnityEngine.Object o && o == null))
                {
                    try { call(cb); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        #endregion

        #region Outgoing

        static bool OnlineRoom { get { return room != null && !room.IsOffline && state == State.InRoom && conn != null; } }

        internal static bool SendProperties(int target, Hashtable changed)
        {
            if (!OnlineRoom)
                return false;
            conn.Send(new JsonObject { ["op"] = "props", ["target"] = target, ["props"] = PunWire.WriteProps(changed) });
            return true;
        }

        internal static void SendRoomState(Room r)
        {
            if (r == room && OnlineRoom)
                conn.Send(new JsonObject { ["op"] = "room", ["open"] = r.IsOpen, ["visible"] = r.IsVisible });
        }

        // receivers: "all", "others", "master" or an actor number; cache: kept for later joiners.
        static void SendEvent(string code, JsonNode receivers, bool cache, JsonObject data)
        {
            if (OnlineRoom)
                conn.Send(new JsonObject { ["op"] = "ev", ["code"] = code, ["rc"] = receivers, ["cache"] = cache, ["data"] = data });
        }

        #endregion

        #region Views

        internal static void RegisterView(PhotonView view)
        {
            if (view.ViewID == 0)
                return;
            PhotonView other;
            if (views.TryGetValue(view.ViewID, out other) && other != null && other != view)
                Debug.LogError("PhotonView ID duplicate found: " + view.ViewID + ". New: " + view + " old: " + other + ".");
            views[view.ViewID] = view;
        }

        internal static void UnregisterView(PhotonView view)
        {
            PhotonView current;
            if (views.TryGetValue(view.ViewID, out current) && ReferenceEquals(current, view))
                views.Remove(view.ViewID);
        }

        static PhotonView FindView(int id)
        {
            PhotonView view;
            return views.TryGetValue(id, out view) && view != null ? view : null;
        }

        internal static void RPC(PhotonView view, string method, RpcTarget target, object[] args)
        {
            if (!InRoom)
            {
                Debug.LogError("RPCs can only be sent in rooms. Call of \"" + method + "\" gets executed locally only, if at all.");
                return;
            }
            double now = Time;
            if (room.IsOffline)
            {
                if (target != RpcTarget.Others && target != RpcTarget.OthersBuffered)
                    ExecuteRpc(view, method, args, localPlayer, now);
                return;
            }
            bool buffered = target == RpcTarget.AllBuffered || target == RpcTarget.OthersBuffered || target == RpcTarget.AllBufferedViaServer;
            JsonObject data = new JsonObject { ["view"] = view.ViewID, ["m"] = method, ["args"] = PunWire.Write(args) };
            switch (target)
            {
                case RpcTarget.All:
                case RpcTarget.AllBuffered:
                    SendEvent("rpc", "others", buffered, data);
                    ExecuteRpc(view, method, args, localPlayer, now);
                    break;
                case RpcTarget.Others:
                case RpcTarget.OthersBuffered:
                    SendEvent("rpc", "others", buffered, data);
                    break;
                case RpcTarget.MasterClient:
                    if (IsMasterClient)
                        ExecuteRpc(view, method, args, localPlayer, now);
                    else
                        SendEvent("rpc", "master", false, data);
                    break;
                default:
                    SendEvent("rpc", "all", buffered, data);
                    break;
            }
        }

        // Calls every [PunRPC] method of that name, on the components of the view's GameObject, whose
        // parameters take the arguments (and optionally a last PhotonMessageInfo).
        static void ExecuteRpc(PhotonView view, string method, object[] args, Player sender, double sent)
        {
            if (view == null)
            {
                Debug.LogWarning("Received RPC \"" + method + "\" for a PhotonView that does not exist here.");
                return;
            }
            PhotonMessageInfo info = new PhotonMessageInfo(sender, sent, view);
            int calls = 0;
            foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
                foreach (MethodInfo mi in RpcMethods(mb.GetType()))
                {
                    object[] call = mi.Name == method ? RpcArguments(mi.GetParameters(), args, info) : null;
                    if (call == null)
                        continue;
                    calls++;
                    try
                    {
                        if (mi.Invoke(mb, call) is IEnumerator routine)
                            mb.StartCoroutine(routine);
                    }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            if (calls == 0)
                Debug.LogError("PhotonView with ID " + view.ViewID + " has no method \"" + method + "\" marked with the [PunRPC] property that takes (" +
                    string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ").");
        }

        static List<MethodInfo> RpcMethods(Type type)
        {
            List<MethodInfo> list;
            if (rpcMethods.TryGetValue(type, out list))
                return list;
            list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.IsDefined(typeof(PunRPC), true) && !list.Any(x => x.GetBaseDefinition() == mi.GetBaseDefinition()))
                        list.Add(mi);
            return rpcMethods[type] = list;
        }

        static object[] RpcArguments(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
        {
            bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
            if (ps.Length != args.Length && !withInfo)
                return null;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    return null;
            if (!withInfo)
                return args;
            object[] call = new object[ps.Length];
            args.CopyTo(call, 0);
            call[args.Length] = info;
            return call;
        }

        // The owner of each observed view writes its stream a few times a second; the others read it.
        static void SerializeViews()
        {
            if (!OnlineRoom)
                return;
            serializeTimer += UnityEngine.Time.unscaledDeltaTime;
            if (serializeTimer < SerializationInterval)
                return;
            serializeTimer = 0f;
            foreach (PhotonView view in views.Values.ToArray())
            {
                if (view == null || !view.enabled || !view.gameObject.activeInHierarchy || !view.IsMine)
                    continue;
                List<IPunObservable> observed = view.Observables();
                if (observed.Count == 0)
                    continue;
                PhotonStream stream = new PhotonStream(true, null);
                PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, Time, view);
                foreach (IPunObservable o in observed)
                {
                    try { o.OnPhotonSerializeView(stream, info); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (stream.Count > 0)
                    SendEvent("ser", "others", false, new JsonObject { ["view"] = view.ViewID, ["data"] = PunWire.Write(stream.ToArray()) });
            }
        }

        static void ReadView(PhotonView view, object[] data, Player sender, double sent)
        {
            if (view == null || sender == null)
                return;
            if (view.OwnerActorNr != sender.ActorNumber && !(view.OwnerActorNr == 0 && sender.IsMasterClient))
                return;
            PhotonStream stream = new PhotonStream(false, data);
            PhotonMessageInfo info = new PhotonMessageInfo(sender, sent, view);
            foreach (IPunObservable o in view.Observables())
            {
                try { o.OnPhotonSerializeView(stream, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Takeover: the requester owns the view on every client. Request: the owner (or the master
        // for a view without an owner present) is asked through IPunOwnershipCallbacks.
        internal static void RequestOwnership(PhotonView view)
        {
            if (OnlineRoom)
                SendEvent("own_req", "all", false, new JsonObject { ["view"] = view.ViewID });
            else
                OwnershipRequest(view, localPlayer);
        }

        static void OwnershipRequest(PhotonView view, Player requester)
        {
            if (view == null || requester == null)
                return;
            if (view.OwnershipTransfer == OwnershipOption.Takeover)
                SetOwner(view, requester.ActorNumber);
            else if (view.OwnershipTransfer == OwnershipOption.Request && (view.OwnerActorNr == localPlayer.ActorNumber || (IsMasterClient && view.Owner == null)))
                RaiseOwnership(t => t.OnOwnershipRequest(view, requester));
        }

        internal static void TransferOwnership(PhotonView view, int newOwner)
        {
            SetOwner(view, newOwner);
            SendEvent("own", "others", false, new JsonObject { ["view"] = view.ViewID, ["owner"] = newOwner });
        }

        static void SetOwner(PhotonView view, int owner)
        {
            if (view == null || view.OwnerActorNr == owner)
                return;
            Player previous = view.Owner;
            view.OwnerActorNr = owner;
            RaiseOwnership(t => t.OnOwnershipTransfered(view, previous));
        }

        #endregion
    }
}
