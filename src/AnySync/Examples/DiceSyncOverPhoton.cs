using Photon.Pun;
using Photon.Realtime;
using AnySync;
using UnityEngine;

namespace AnySync.Examples
{
    /// <summary>
    /// A small example showing how to use SyncBuffer and photon to sync a moving object over the network.
    /// </summary>
    public class DiceSyncOverPhoton : MonoBehaviourPunCallbacks, IPunObservable
    {
        private const float MovementAcceleration = 13f;

        private float _timeSinceLastSync;
        private bool _teleportOnNextSync;

        private Transform _transform;
        private Rigidbody _rigidbody;

        private SyncBuffer _syncBuffer;

        private bool isSyncOn = false;

        private void Awake()
        {
            _transform = transform;
            _syncBuffer = GetComponent<SyncBuffer>();
            _rigidbody = GetComponent<Rigidbody>();

            // These are static events, so each holds this instance until the handlers are removed
            // in OnDestroy; without that, a destroyed die would still be called.
            BoardController.OnRequestOwnership += RequestOwnership;
            BoardController.OnSetSync += SetSyncOnOff;
            DiceController.OnSetSync += SetSyncOnOff;
        }

        private void OnDestroy()
        {
            BoardController.OnRequestOwnership -= RequestOwnership;
            BoardController.OnSetSync -= SetSyncOnOff;
            DiceController.OnSetSync -= SetSyncOnOff;
        }

        private void SetSyncOnOff(bool on)
        {
            isSyncOn = on;
        }

        private void Update()
        {
            // Sync starts off and stays off until one of the controllers raises OnSetSync with
            // true; until then neither side moves or sends anything.
            if (!isSyncOn)
            {
                return;
            }

            // Only the owner rolls and counts time; the count is sent with the next packet as that
            // keyframe's interval.
            if (photonView.IsMine)
            {
                GetComponent<DiceSwipeControl>().RollDice();
                _timeSinceLastSync += Time.deltaTime;
            }
            else
            {
                // With no keyframes received yet, the remote copy keeps its current pose.
                if (_syncBuffer.HasKeyframes)
                {
                    _syncBuffer.UpdatePlayback(Time.deltaTime);

                    _transform.position = _syncBuffer.Position;
                    _transform.rotation = _syncBuffer.Rotation;
                }
            }
        }

        // Sync up-date when observer, Sync down-date when remote
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (!isSyncOn)
            {
                return;
            }

            // Observer (Owner)
            if (stream.IsWriting)
            {
                // Send over time since last sync to improve sync parameters and transform
                stream.SendNext(_timeSinceLastSync);
                // Reads on the remote must come in this same order: float, Vector3, Quaternion,
                // bool.
                stream.SendNext(_transform.position);
                stream.SendNext(_transform.rotation);

                // Keeping track if we requested teleport so we can handle interpolation on the remote
                stream.SendNext(_teleportOnNextSync);

                // Reset after each send so the next packet carries only the time since this one.
                _timeSinceLastSync = 0f;
                _teleportOnNextSync = false;
            }

            // Remote
            else
            {
                // Recieve sync and parameters
                float timeSinceLastSync = (float)stream.ReceiveNext();

                // Read in the order the owner wrote them.
                Vector3 position = (Vector3)stream.ReceiveNext();
                Quaternion rotation = (Quaternion)stream.ReceiveNext();

                // Handling teleport (discontinuous physics)

                // If not requested teleport, simply add received transform as key frame
                if (!(bool)stream.ReceiveNext())
                {
                    _syncBuffer.AddKeyframe(timeSinceLastSync, position, rotation);
                }
                else
                {
                    // Hold the last received transform until the sync time has passed
                    if (_syncBuffer.HasKeyframes)
                    {
                        _syncBuffer.AddKeyframe(
                            timeSinceLastSync,
                            _syncBuffer.LastReceivedKeyframe.Position,
                            _syncBuffer.LastReceivedKeyframe.Rotation);
                    }

                    // Add received transform with no time in between so the interpolation is teleporting
                    _syncBuffer.AddKeyframe(0f, position, rotation);
                }
            }
        }

        private void RequestOwnership()
        {
            photonView.RequestOwnership();
        }

        public void OnOwnershipRequest(object[] viewAndPlayer)
        {
            PhotonView view = viewAndPlayer[0] as PhotonView;
            Player requestingPlayer = viewAndPlayer[1] as Player;

            // Only the current owner hands over the view; requests reaching any other client are
            // ignored. The array holds the view at index 0 and the requesting player at index 1.
            if (photonView.Owner == PhotonNetwork.LocalPlayer)
            {
                view.TransferOwnership(requestingPlayer);
            }
        }
    }
}
