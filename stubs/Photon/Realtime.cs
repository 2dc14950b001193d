// Stand-in for Photon Realtime (the client library under PUN): Player, Room, RoomOptions,
// DisconnectCause and LoadBalancingClient.CreatePlayer. Room and player properties go through
// PhotonNetwork to the server stand-in and every client of the room.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public enum DisconnectCause
    {
        None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout,
        DisconnectByServerLogic, DisconnectByServerReasonUnknown, DisconnectByClientLogic,
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool IsVisible = true;
        public bool IsOpen = true;
        public bool CleanupCacheOnLeave = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public bool IsLocal { get; private set; }
        public string NickName { get; set; }
        public string UserId { get; internal set; }
        public Hashtable CustomProperties { get; private set; } = new Hashtable();
        public bool IsMasterClient { get { return RoomReference != null && RoomReference.MasterClientId == ActorNumber; } }

        internal Room RoomReference;
        // Known to the server; a player made by CreatePlayer and seated with Room.AddPlayer lives on
        // this client only.
        internal bool OnServer;

        protected internal Player(string nickName, int actorNumber, bool isLocal, Hashtable playerProperties)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
            CustomProperties.MergeProperties(playerProperties?.StripToStringKeys());
        }

        // Applied here at once; in an online room the server passes the change to every client of
        // the room (this one too), each raising OnPlayerPropertiesUpdate.
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            Hashtable changed = propertiesToSet.StripToStringKeys();
            CustomProperties.MergeProperties(changed);
            if (RoomReference == null)
                return true;
            if (RoomReference.IsOffline || !OnServer)
            {
                PhotonNetwork.Raise(t => t.OnPlayerPropertiesUpdate(this, changed));
                return true;
            }
            return PhotonNetwork.SendProperties(ActorNumber, changed);
        }

        public override string ToString()
        {
            return "#" + ActorNumber.ToString("00") + " '" + NickName + "'";
        }
    }

    public class Room
    {
        bool isOpen = true, isVisible = true;

        public string Name { get; internal set; }
        public byte MaxPlayers { get; internal set; }
        public byte PlayerCount { get { return (byte)Players.Count; } }
        public int MasterClientId { get; internal set; }
        public Hashtable CustomProperties { get; private set; } = new Hashtable();
        public Dictionary<int, Player> Players { get; private set; } = new Dictionary<int, Player>();
        internal string[] LobbyProps = new string[0];

        internal bool IsOffline;

        internal Room(string name, RoomOptions options)
        {
            Name = name;
            if (options == null)
                return;
            MaxPlayers = options.MaxPlayers;
            isOpen = options.IsOpen;
            isVisible = options.IsVisible;
            CustomProperties.MergeProperties(options.CustomRoomProperties?.StripToStringKeys());
            LobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0];
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set { if (value != isOpen) { isOpen = value; if (!IsOffline) PhotonNetwork.SendRoomState(this); } }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { if (value != isVisible) { isVisible = value; if (!IsOffline) PhotonNetwork.SendRoomState(this); } }
        }

        internal void SetState(bool open, bool visible)
        {
            isOpen = open;
            isVisible = visible;
        }

        // Applied here at once; online the server passes the change to every client of the room
        // (this one too), each raising OnRoomPropertiesUpdate.
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            Hashtable changed = propertiesToSet.StripToStringKeys();
            CustomProperties.MergeProperties(changed);
            if (!IsOffline)
                return PhotonNetwork.SendProperties(0, changed);
            PhotonNetwork.Raise(t => t.OnRoomPropertiesUpdate(changed));
            return true;
        }

        // Seats a player in this client's copy of the room (no one else is told).
        public virtual bool AddPlayer(Player player)
        {
            if (Players.ContainsKey(player.ActorNumber))
                return false;
            Players[player.ActorNumber] = player;
            player.RoomReference = this;
            return true;
        }

        public Player GetPlayer(int id)
        {
            Player p;
            return Players.TryGetValue(id, out p) ? p : null;
        }

        public override string ToString()
        {
            return "Room: '" + Name + "' " + (isVisible ? "visible" : "hidden") + "," + (isOpen ? "open" : "closed") + " " + MaxPlayers + " players.";
        }
    }

    public class LoadBalancingClient
    {
        protected internal virtual Player CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
        {
            return new Player(actorName, actorNumber, isLocal, actorProperties);
        }
    }
}
