// Stand-in for PUN 2's PhotonView and its companions (PunRPC, RpcTarget, OwnershipOption,
// IPunObservable, IPunOwnershipCallbacks, PhotonStream, PhotonMessageInfo). The scene sets ViewID;
// RPCs call the [PunRPC] methods of the components on the view's GameObject on every client.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    public enum OwnershipOption { Fixed, Takeover, Request }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunOwnershipCallbacks
    {
        void OnOwnershipRequest(PhotonView targetView, Player requestingPlayer);
        void OnOwnershipTransfered(PhotonView targetView, Player previousOwner);
    }

    public class PhotonStream
    {
        readonly List<object> data;
        int next;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = incomingData == null ? new List<object>() : new List<object>(incomingData);
        }

        public bool IsWriting { get; private set; }
        public bool IsReading { get { return !IsWriting; } }
        public int Count { get { return data.Count; } }

        public void SendNext(object obj)
        {
            if (!IsWriting)
            {
                Debug.LogError("Error: you cannot write/send to a stream that is in read mode");
                return;
            }
            data.Add(obj);
        }

        public object ReceiveNext()
        {
            if (IsWriting)
            {
                Debug.LogError("Error: you cannot read this stream that you are writing!");
                return null;
            }
            return data[next++];
        }

        public object[] ToArray()
        {
            return data.ToArray();
        }
    }

    public struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public readonly PhotonView photonView;
        public readonly double SentServerTime;

        /// <summary>
        /// This stub's constructor takes SentServerTime as a ready double and stores it, whereas
        /// PUN's PhotonMessageInfo constructor takes an int server timestamp and derives
        /// SentServerTime from it.
        /// </summary>
        public PhotonMessageInfo(Player player, double sentServerTime, PhotonView view)
        {
            Sender = player;
            SentServerTime = sentServerTime;
            photonView = view;
        }

        public override string ToString()
        {
            return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", SentServerTime, Sender);
        }
    }

    public class PhotonView : MonoBehaviour
    {
        [SerializeField] int viewID;
        public OwnershipOption OwnershipTransfer = OwnershipOption.Fixed;
        // Empty: every IPunObservable component on the GameObject is observed.
        public List<Component> ObservedComponents = new List<Component>();

        // 0: a scene (room) view, controlled by the master client.
        public int OwnerActorNr { get; internal set; }

        public int ViewID
        {
            get { return viewID; }
            set { PhotonNetwork.UnregisterView(this); viewID = value; PhotonNetwork.RegisterView(this); }
        }

        public Player Owner { get { return PhotonNetwork.CurrentRoom?.GetPlayer(OwnerActorNr); } }

        public bool IsMine
        {
            get { return OwnerActorNr == 0 ? PhotonNetwork.IsMasterClient : OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber; }
        }

        public static PhotonView Get(Component component)
        {
            return component.GetComponentInParent<PhotonView>();
        }

        void Awake()
        {
            if (viewID != 0)
                PhotonNetwork.RegisterView(this);
        }

        void OnDestroy()
        {
            PhotonNetwork.UnregisterView(this);
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            PhotonNetwork.RPC(this, methodName, target, parameters ?? new object[0]);
        }

        public void RequestOwnership()
        {
            if (OwnershipTransfer == OwnershipOption.Fixed)
                Debug.LogWarning("Attempting to RequestOwnership of GameObject '" + name + "' viewId: " + ViewID + ", but PhotonView.OwnershipTransfer is set to Fixed.");
            else
                PhotonNetwork.RequestOwnership(this);
        }

        public void TransferOwnership(Player newOwner)
        {
            TransferOwnership(newOwner == null ? 0 : newOwner.ActorNumber);
        }

        public void TransferOwnership(int newOwnerId)
        {
            PhotonNetwork.TransferOwnership(this, newOwnerId);
        }

        internal List<IPunObservable> Observables()
        {
            List<IPunObservable> list = new List<IPunObservable>();
            if (ObservedComponents != null)
                foreach (Component c in ObservedComponents)
                    if (c != null && c is IPunObservable o)
                        list.Add(o);
            if (list.Count == 0)
                list.AddRange(GetComponents<IPunObservable>());
            return list;
        }
    }
}
