/*
 * Runs one player's token in a networked board game. It reacts to static events from the board,
 * tiles, jail, cards, room, reconnection and RPC controllers, keeps that player's level, tile
 * index, in-game bucks, jail state and get-out-of-jail cards, and answers through its own static
 * actions. Every instance hears every broadcast, so most handlers first compare the passed turn
 * id, colour or user id with their own and return on a mismatch. A turn usually goes from the dice
 * value through MovePlayer and CompletePlayerMove into PlayerMoveHelper, and ends by invoking
 * OnPlayerTurnCompleted. Attacks go through OnAttack, the payment paths and
 * GoNextBase/GoPreviousBase, where a false return means the outcome carries on through a raised
 * event. The static actions are invoked without null checks, so each needs a handler before it
 * fires.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;
using Config;
using UnityEngine.UI;
using System.Linq;
using ExitGames.Client.Photon;

namespace LorvoNex
{
	/// <summary>
	/// One instance exists per colour token. All instances share the static actions below, so an
	/// invocation from any of them reaches every subscriber.
	/// </summary>
	public class Player : MonoBehaviour
	{
        #region Statics
        /// <summary>
        /// These actions are raised from this class and handled by outside controllers. The
        /// exception is OnAddAttackingFee, which every Player also subscribes to in Awake. Invoking
        /// any of them with no subscriber throws NullReferenceException, because the code never
        /// checks them for null.
        /// </summary>
        public static System.Action<GameObject, Expression> OnPlayExpression;
        public static System.Action<int, int, int, string> OnSendPlayerEliminatedRPC;
        public static System.Action<int, bool, bool, int> OnShowReleaseFromJailUI;
        public static System.Action<GameObject, PlayerObj, int> OnCheckTileAttack;
        public static System.Action<GameObject, PlayerObj, int, int> OnCheckPrevTileAttack;
        public static System.Action<PlayerObj, int, int> OnUpdatePurchasedBase;
        public static System.Action<PlayerObj, int, bool> OnPerformAttackForTeamPlayer;
        public static System.Action<int, int, PlayerDisconnectionScenarios> OnPlayerDisconnectedFromGame;
        public static System.Action<float, int, int> OnStartRollAnimation;
        public static System.Action<int, int, bool> OnEndGame;
        public static System.Action<Config.AttackInfo> OnPerformRealBucksUsage;
        public static System.Action<int, GameObject> OnSetFace;
        public static System.Action<bool, string> OnDeclareWinner;
        public static System.Action<int, int> OnAddAttackingFee;
        public static System.Action<Config.Level, int> OnMoveAttackingPlayer;
        public static System.Action<int, int, int> OnAttackCompleted;
        public static System.Action<int, int, int> OnShowLendMoneyPopup;
        public static System.Action<int, int> OnUpdateRealMelsavoBucksView;
        public static System.Action<bool, int> OnSetBorrowMoneyView;
        public static System.Action<bool, int> OnResetZoomedCamera;
        public static System.Action<GameObject> OnRemovePlayerFromTile;
        public static System.Action<RollDiceParams> OnShowDiceUI;
        public static System.Action<bool> OnProcessUseGOJ;
        public static System.Action<bool> OnProcessGetOutOfJailCard;
        public static System.Action<bool> OnShowCardSelectionUI;
        public static System.Action<int> OnUpdatePlayerCoin;
        public static System.Action<int> OnSendRPCToReconnectPlayer;
        public static System.Action<int> OnUpdateGOJCardView;
        public static System.Action<int> OnShowLendMoneyReceivedPopup;
        public static System.Action<string> OnSetPlayerName;
        public static System.Action<string> OnCheckGameOver;
        public static System.Action OnDisableLeanTouch;
        public static System.Action OnPlayerTurnCompleted;
        public static System.Action OnPauseTimer;
        public static System.Action OnPlayRandomSkullLaugh;
        public static System.Action OnPlayRandomSkullLaughOnly;
        public static System.Action OnFreezeCamYPos;
        #endregion

        #region PlayerInformation
        /// <summary>
        /// This flag is set to true only by SetIsAIPlayer or in the inspector, and the code here
        /// never clears it. It makes attacks eliminate instead of offering real bucks, and it lets
        /// this client drive jail and card UI for the computer player.
        /// </summary>
        public bool isAIPlayer = false;
        /// <summary>
        /// This flag is set only by SetMyPlayer. It gates everything that belongs to the local
        /// user: the "YOU" label, the money roll animation, status messages, real-bucks spending,
        /// the winner declaration and the network disconnect.
        /// </summary>
        private bool isMyPlayer = false;
        public string username;
        public int userId;
        /// <summary>
        /// The level picks which entry of playerObjects is the live token. It also picks which
        /// last-base index GoNextBase and GoPreviousBase compare against.
        /// </summary>
        public Level level = Level.BASERUNNER;
        public PlayerColor playerColor; //Player on Color Box
        /// <summary>
        /// Index 0 is the baserunner token and index 1 is the killer token. PlayerLevelObject and
        /// the transform methods index both directly, so the list needs at least two entries.
        /// </summary>
        public List<PlayerLevelObjects> playerObjects;
        public GameObject avtarPlayer;
        public SkullObjUI turnSkullObj;
        /// <summary>
        /// This flag drives token and skull UI visibility through ShowPlayerObject. Once
        /// PlayerExitGame clears it, later exit calls for the same player return early, so
        /// duplicate eliminations are harmless.
        /// </summary>
        public bool isActive = false; //Add due to multiplay or not
        /// <summary>
        /// Most handlers compare this with the turn id carried by an event, so each instance only
        /// acts on its own turns.
        /// </summary>
        public int myTurnId;
        public int diceValue = 0;
        public bool isCompetingFTBattle = false;
        /// <summary>
        /// This holds one less than the one-based base index used by AddPlayerToTile. For example,
        /// arriving at base 12 stores 11, and GetTile(11) returns that tile.
        /// </summary>
        public int currentTileIndex = 1;

        #endregion

        #region Team Mode Players
        /// <summary>
        /// Taken from the same GameObject in Awake. Its isMoveCompleted flag is polled by the
        /// wait-and-retry paths for GOJ cards, team attacks and base purchases.
        /// </summary>
        private PlayerMoveHelper playerMoveHelper;
        /// <summary>
        /// The team id prefixes the name label in team play. It also decides a team win in EndGame
        /// and filters borrow and lend events.
        /// </summary>
        public int teamId;
        #endregion

        #region Melsavo Info
        public GameObject keeperParticle;
        /// <summary>
        /// This flag is set when a baserunner is moved to jail, and cleared only in GoOutOfJail.
        /// While it is set, MovePlayer and CardSelected skip turns instead of moving.
        /// </summary>
        public bool inJailZone = false;
        /// <summary>
        /// The in-game balance. DistributeMelsavoBucks zeroes it, and every other change goes
        /// through AddToMelsavoBucks so the label and views stay in step.
        /// </summary>
        public int melsavoBucks = 0;
        /// <summary>
        /// This stays at -1, meaning no face avatar, until SetPhotonUserDetails parses the player's
        /// custom property.
        /// </summary>
        int avatarId = -1;

        /// <summary>
        /// This is true once a non-negative avatar id has been read from the player's properties.
        /// </summary>
        bool IsFaceAvatar
        {
            get
            {
                if (avatarId > -1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Any level other than BASERUNNER returns index 1. After SetAvtar, that entry holds
        /// avtarPlayer rather than the prefab's own killer object.
        /// </summary>
        public PlayerLevelObjects PlayerLevelObject
        {
            get
            {
                if (level == Level.BASERUNNER)
                {
                    return playerObjects[0];
                }
                return playerObjects[1];
            }
        }
        #endregion

        #region Card Info
        [SerializeField]
        int numberOfGOJCards = 0;
        /// <summary>
        /// Counts jailed turns that were skipped. The third skip releases the player and resets the
        /// count to 0.
        /// </summary>
        int consecutiveTurnsSkipped = 0;
        /// <summary>
        /// Set by SameDicesRolled for this turn. MovePlayer reads it only while jailed, and clears
        /// it after it has released the player.
        /// </summary>
        bool bothDiceWithSameValue;
        #endregion

        #region ConnectionInformation
        /// <summary>
        /// Kept from SetPhotonUserDetails. Disconnect and rejoin matching below uses the userId
        /// custom property instead of this reference.
        /// </summary>
        private Photon.Realtime.Player photonPlayer; //Photon Player for getting properties
        public bool isDisconnected;
        #endregion

        /// <summary>
        /// Taken from the parent transform in Awake, so the player object must sit under a
        /// PlayerController. It supplies tiles, base indices, the camera, the real balance and the
        /// current turn.
        /// </summary>
        private PlayerController playerController;

        private int realBucksUsed=0;

        #region Events
        /// <summary>
        /// Each Set...Events method adds its handlers when passed true and removes the same set
        /// when passed false. Awake and OnDestroy must call them in matching pairs, otherwise the
        /// static events keep a destroyed Player reachable.
        /// </summary>
        void SetBoardControllerEvents(bool awake = true)
        {
            if (awake)
            {
                BoardController.OnActivatePlayers += ActivatePlayer;
                BoardController.OnShowPlayerTurnUI += SetSkullObjUI;
                BoardController.OnSetPlayerDiceValue += SetPlayerDiceValue;
                BoardController.OnMovePlayer += MovePlayer;
                BoardController.OnStartFTBattle += SetPlayerForFTBattle;
                BoardController.OnPlayerOutOfFTBattle += SetPlayerOutOfFTBattle;
                BoardController.OnDistributeMelsavoBucks += DistributeMelsavoBucks;
                BoardController.OnSetSpecialDice += PlaceAtStartPosition;
                BoardController.OnSetAIPlayer += SetIsAIPlayer;
                BoardController.OnSetMyPlayer += SetMyPlayer;
                BoardController.OnSetPhotonPlayer += SetPhotonUserDetails;
                BoardController.OnUpdatePlayerTimer += UpdatePlayerTimer;
                BoardController.OnShowPlayerOptions += ShowPlayerOptions;
                // This re-runs MovePlayer for a jailed player once the dice zoom ends.
                BoardController.OnJailMoveAtDiceZoomOut += JailMovementOnDiceZoomOut;
                BoardController.OnSetPlayerSameDiceValue += SameDicesRolled;
                BoardController.OnPlayerTurnTimeOut += TimeOut;
                BoardController.OnEndGame += EndGame;
            }
            else
            {
                BoardController.OnActivatePlayers -= ActivatePlayer;
                BoardController.OnShowPlayerTurnUI -= SetSkullObjUI;
                BoardController.OnSetPlayerDiceValue -= SetPlayerDiceValue;
                BoardController.OnMovePlayer -= MovePlayer;
                BoardController.OnStartFTBattle -= SetPlayerForFTBattle;
                BoardController.OnPlayerOutOfFTBattle -= SetPlayerOutOfFTBattle;
                BoardController.OnDistributeMelsavoBucks -= DistributeMelsavoBucks;
                BoardController.OnSetSpecialDice -= PlaceAtStartPosition;
                BoardController.OnSetAIPlayer -= SetIsAIPlayer;
                BoardController.OnSetMyPlayer -= SetMyPlayer;
                BoardController.OnSetPhotonPlayer -= SetPhotonUserDetails;
                BoardController.OnUpdatePlayerTimer -= UpdatePlayerTimer;
                BoardController.OnShowPlayerOptions -= ShowPlayerOptions;
                BoardController.OnJailMoveAtDiceZoomOut -= JailMovementOnDiceZoomOut;
                BoardController.OnSetPlayerSameDiceValue -= SameDicesRolled;
                BoardController.OnPlayerTurnTimeOut -= TimeOut;
                BoardController.OnEndGame -= EndGame;
            }
        }

        void SetBoardTileEvents(bool awake = true)
        {
            if (awake)
            {
                BoardTile.OnCollectAmountFromBank += CollectAmountFromBank;
                BoardTile.OnBase12Reached += TransformPlayerToKiller;
                BoardTile.OnSendPlayerToJail += SendPlayerToJail;
                BoardTile.OnPlayerExemptedToJail += PlayerExemptedToJail;
                // Both reaching base 1 and the board's end-game event land in EndGame, which only
                // the local user's instance acts on.
                BoardTile.OnBase1Reached += EndGame;
                BoardTile.OnPurchaseBaseCompleted += PurchaseBaseCompleted;
            }
            else
            {
                BoardTile.OnCollectAmountFromBank -= CollectAmountFromBank;
                BoardTile.OnBase12Reached -= TransformPlayerToKiller;
                BoardTile.OnSendPlayerToJail -= SendPlayerToJail;
                BoardTile.OnPlayerExemptedToJail -= PlayerExemptedToJail;
                BoardTile.OnBase1Reached -= EndGame;
                BoardTile.OnPurchaseBaseCompleted -= PurchaseBaseCompleted;
            }
        }

        void SetPhotonRPCControllerEvents(bool awake = true)
        {
            if (awake)
            {
                PhotonRPCController.OnMelsavoBucksRPCReceived += MelsavoBucksRPCReceived;
                PhotonRPCController.OnGOJCardPlayed += UseGOJCard;
                // Both the exit and the eliminated RPC route to PlayerExitGame. Its isActive guard
                // keeps a second delivery for the same player from doing anything.
                PhotonRPCController.OnPlayerExitGame += PlayerExitGame;
                PhotonRPCController.OnBuyBaseRPCReceived += BuyBase;
                PhotonRPCController.OnPlayerEliminated += PlayerExitGame;
                PhotonRPCController.OnAttackTeamPlayerRPCReceived += AttackTeamPlayer;
                PhotonRPCController.OnUseRealBucksRPCReceived += UseRealMelsavoBucks;
                PhotonRPCController.OnBorrowMoneyRPCReceived += ProcessBorrowMoneyRequest;
                PhotonRPCController.OnLendMoneyRPCReceived += ProcessLendMoneyResponse;
             }
            else
            {
                PhotonRPCController.OnMelsavoBucksRPCReceived -= MelsavoBucksRPCReceived;
                PhotonRPCController.OnGOJCardPlayed -= UseGOJCard;
                PhotonRPCController.OnPlayerExitGame -= PlayerExitGame;
                PhotonRPCController.OnBuyBaseRPCReceived -= BuyBase;
                PhotonRPCController.OnPlayerEliminated -= PlayerExitGame;
                PhotonRPCController.OnAttackTeamPlayerRPCReceived -= AttackTeamPlayer;
                PhotonRPCController.OnUseRealBucksRPCReceived -= UseRealMelsavoBucks;
                PhotonRPCController.OnBorrowMoneyRPCReceived -= ProcessBorrowMoneyRequest;
                PhotonRPCController.OnLendMoneyRPCReceived -= ProcessLendMoneyResponse;
            }
        }

        void SetShuffleCardEvents(bool awake = true)
        {
            if (awake)
            {
                ShuffleCards.OncardSelected += CardSelected;
            }
            else
            {
                ShuffleCards.OncardSelected -= CardSelected;
            }
        }

        void SetCoinCollectionViewEvents(bool awake = true)
        {
            if (awake)
            {
                CoinCollectionView.OnCoinCollectionAnimationFinished += CoinCollectionAnimationFinished;
            }
            else
            {
                CoinCollectionView.OnCoinCollectionAnimationFinished -= CoinCollectionAnimationFinished;
            }
        }

        void SetJailControllerEvents(bool awake = true)
        {
            if (awake)
            {
                JailController.OnPayToBank += PayToBank;
                JailController.OnSkipTurn += SkipTurnToReleaseFromJail;
                // UseGOJCard is also bound to PhotonRPCController.OnGOJCardPlayed, so a card can
                // be played both from the local jail UI and from a remote RPC.
                JailController.OnUseGOJCard += UseGOJCard;
                JailController.OnUseImmediateGOJCard += UseImmediateGOJCard;
                JailController.OnHoldGOJCard += HoldGOJCard;
                JailController.OnSkipGOJCard += SkipGOJCard;
                JailController.OnCheckGOJExist += CheckGOJExists;
            }
            else
            {
                JailController.OnPayToBank -= PayToBank;
                JailController.OnSkipTurn -= SkipTurnToReleaseFromJail;
                JailController.OnUseGOJCard -= UseGOJCard;
                JailController.OnUseImmediateGOJCard -= UseImmediateGOJCard;
                JailController.OnHoldGOJCard -= HoldGOJCard;
                JailController.OnSkipGOJCard -= SkipGOJCard;
                JailController.OnCheckGOJExist -= CheckGOJExists;
            }
        }

        void SetRoomControllerEvents(bool awake = true)
        {
            if (awake)
            {
                // Leaving the room and the reconnect controller both feed SetPlayerDisconnected.
                // There, the bool decides between removing the player and putting them back on the
                // board.
                RoomController.OnPlayerLeftRoom += SetPlayerDisconnected;
            }
            else
            {
                RoomController.OnPlayerLeftRoom -= SetPlayerDisconnected;
            }
        }

        void SetReconnectControllerEvents(bool awake = true)
        {
            if (awake)
            {
                ReconnectController.OnSetPlayerConnected += SetPlayerDisconnected;
                ReconnectController.OnCurrentPlayerJoinedRoom += CurrentPlayerJoinedRoom;
            }
            else
            {
                ReconnectController.OnSetPlayerConnected -= SetPlayerDisconnected;
                ReconnectController.OnCurrentPlayerJoinedRoom -= CurrentPlayerJoinedRoom;
            }
        }
        #endregion

        /// <summary>
        /// This hooks the shared attacking-fee action so an attacker's instance is credited when
        /// any victim pays. It then caches the helpers, because the event handlers below use them
        /// without null checks.
        /// </summary>
        private void Awake()
        {
            OnAddAttackingFee += AddAttackingFee;
            playerMoveHelper = GetComponent<PlayerMoveHelper>();            
            playerController = transform.parent.GetComponent<PlayerController>();
            SetBoardControllerEvents(true);
            SetBoardTileEvents(true);
            SetPhotonRPCControllerEvents(true);
            SetShuffleCardEvents(true);
            SetCoinCollectionViewEvents(true);
            SetJailControllerEvents(true);
            SetRoomControllerEvents(true);
            SetReconnectControllerEvents(true);
        }

        /// <summary>
        /// This removes every subscription Awake added, in the same groups, so destroyed tokens no
        /// longer receive static events.
        /// </summary>
        private void OnDestroy()
        {
            OnAddAttackingFee -= AddAttackingFee;
            SetBoardControllerEvents(false);
            SetBoardTileEvents(false);
            SetPhotonRPCControllerEvents(false);
            SetShuffleCardEvents(false);
            SetCoinCollectionViewEvents(false);
            SetJailControllerEvents(false);
            SetRoomControllerEvents(false);
            SetReconnectControllerEvents(false);
        }

        #region Action
        #region Initial_calls

        /// <summary>
        /// The colour counts as in the room when its enum name appears anywhere in the passed
        /// string. The token and skull UI are then shown or hidden to match. Reconnection passes
        /// the player's own colour, so that call always reactivates the player.
        /// </summary>
        public void ActivatePlayer(string colorsInRoom)
        {
            if (colorsInRoom.Contains(playerColor.ToString()))
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            ShowPlayerObject();
        }

        /// <summary>
        /// Only the instance whose colour matches applies the details. The "name", "userId" and
        /// "avatarId" custom properties must be present. userId and avatarId must parse as
        /// integers, or int.Parse throws before anything is assigned beyond the name.
        /// </summary>
        void SetPhotonUserDetails(string color, Photon.Realtime.Player _photonPlayer)
        {
            if (playerColor.ToString() != color)
            {
                return;
            }
            print("void SetPhotonUserDetails >>>>>>>>>>>" + playerColor + "////" + _photonPlayer.CustomProperties["avatarId"]);
            username = _photonPlayer.CustomProperties["name"].ToString();
            userId = int.Parse(_photonPlayer.CustomProperties["userId"].ToString());
            avatarId = int.Parse(_photonPlayer.CustomProperties["avatarId"].ToString());

            // isMyPlayer and teamId are read here, so SetMyPlayer and the team assignment must
            // already have run. For example, a local player on team 2 in team play shows "TEAM 2:
            // YOU" in white.
            string userNameDisplay = isMyPlayer ? "YOU" : Statics.GetSubstring(username,10);
            string teamName = playerController.IsTeamPlay ? "TEAM " + teamId + ": " : "";
            turnSkullObj.Username.text = teamName + userNameDisplay;
            turnSkullObj.Username.color = isMyPlayer ? Color.white : Color.yellow;
            photonPlayer = _photonPlayer;

            // SetAvtar needs the avatarId parsed above, and the GOJ view needs isMyPlayer, which
            // is why both run last.
            SetAvtar();
            UpdateGOJCardView();
        }

        /// <summary>
        /// The turn is compared with the colour's enum value, not myTurnId. Every instance first
        /// turns its particle off, so only the matching colour ends with the particle on and its
        /// dice shown at full scale.
        /// </summary>
        public void SetSkullObjUI(int turn)
        {
            Vector3 diceTargetScale = Vector3.zero;

            ShowKeeperParticle(false);

            if (turn == (int)playerColor)
            {
                ShowKeeperParticle(true);
                diceTargetScale = Vector3.one;
            }
            turnSkullObj.Dice.transform.localScale = diceTargetScale; 
        }

        /// <summary>
        /// This shows or hides both level tokens together with the skull UI, following isActive.
        /// PlayerLevelObject still decides which token the game treats as live.
        /// </summary>
        void ShowPlayerObject()
        {
            foreach (var _playerObject in playerObjects)
            {
                _playerObject.obj.SetActive(isActive);
            }
            turnSkullObj.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// With a face avatar, the killer slot is replaced: the prefab's killer object is hidden
        /// and index 1 now points to avtarPlayer. Later level switches then show or hide the avatar
        /// instead.
        /// </summary>
        void SetAvtar()
        {
            print("SetAvtar>>>>>>>>>>>");
            if (IsFaceAvatar)
            {
                avtarPlayer.SetActive(isActive);
                OnSetFace(avatarId, avtarPlayer);

                playerObjects[1].obj.SetActive(false);
                playerObjects[1].obj = avtarPlayer;
            }
        }
        #endregion

        #region DicePlayList

        /// <summary>
        /// A value of 0 blanks the label rather than showing "0".
        /// </summary>
        void SetPlayerDiceValue(int turnId,int _diceValue)
        {
            if (turnId != myTurnId)
            {
                return;
            }
            diceValue = _diceValue;
            
            
            
            turnSkullObj.DiceValue.text = diceValue==0?"": diceValue.ToString(); 
        }

        /// <summary>
        /// Only active players are placed at the start, so unused colours stay off the board.
        /// </summary>
        void PlaceAtStartPosition()
        {
            if (isActive)
            {
                playerMoveHelper.SetAtStartPosition();
            }
        }

        /// <summary>
        /// Only the player whose turn it is moves. A rolled 5 is replaced by the distance to the
        /// next base from NextBase. A 6 stops here and opens card selection instead of moving.
        /// </summary>
        void MovePlayer(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }

            // Test mode skips both the jail check and the card branch for a 6, and applies only
            // the 5-to-next-base rule.
            if (GameModel.instance.isTestMode)
            {
                if (diceValue == 5)
                {
                    diceValue = playerController.NextBase(currentTileIndex, level, 1);
                }
                CompletePlayerMove();
                return;
            }

            // When the dice were driven by a card value, a jailed player moves normally. Otherwise
            // a jailed player leaves only on doubles, and any other roll counts as a skipped turn.
            if (inJailZone && !playerController.IsDiceWithCardValue)
            {
                if (bothDiceWithSameValue)
                {
                    GoOutOfJail();
                    bothDiceWithSameValue = false;
                }
                else
                {
                    SkipTurnToReleaseFromJail(currentTurnId);
                }
            }
            else
            {
                OnDisableLeanTouch();

                if (diceValue == 5)
                {
                    diceValue = playerController.NextBase(currentTileIndex, level, 1);
                }
                else if (diceValue == 6)
                {
                    // The card UI opens only on the client that controls this player (the local
                    // user, or the computer player flagged here). The move then waits for
                    // CardSelected.
                    if (isMyPlayer || isAIPlayer)
                    {
                        OnShowCardSelectionUI(isAIPlayer);
                    }
                    return;
                }
                CompletePlayerMove();
            }            
        }

        /// <summary>
        /// IsValidMove decides between moving on the board and ending the turn at once. The status
        /// message appears only for the local user.
        /// </summary>
        void CompletePlayerMove()
        {
            if (playerController.IsValidMove(currentTileIndex, level, diceValue))
            {
                StartPlayerMoveOnBoard();
            }
            else
            {
                if (isMyPlayer)
                {
                    Utils.CreateStatusMessage("Not a valid move...");
                }
                EndPlayerTurn(this.gameObject);
            }

        }

        /// <summary>
        /// The camera is parented to the live token before moving. The move starts from the
        /// one-based tile index, currentTileIndex + 1. The turn timer is paused while the token
        /// travels.
        /// </summary>
        void StartPlayerMoveOnBoard()
        {
            FocusPlayerCamera(PlayerLevelObject.obj);
            MoveDetails moveDetails = new MoveDetails(diceValue, PlayerLevelObject, currentTileIndex + 1);
            playerMoveHelper.MovePlayer(moveDetails);
            OnPauseTimer();
        }

        /// <summary>
        /// Every active player joins the battle, and inactive ones are marked out.
        /// </summary>
        void SetPlayerForFTBattle()
        {
            isCompetingFTBattle = isActive;
        }

        void SetPlayerOutOfFTBattle(int turnId)
        {
            if (myTurnId != turnId)
            {
                return;
            }
            isCompetingFTBattle = false;
        }

        #endregion


        #region Action 2
        /// <summary>
        /// The balance is zeroed before adding the default amount, so a repeated distribution
        /// resets the balance rather than stacking on it. The panel two parents above the label is
        /// made visible.
        /// </summary>
        void DistributeMelsavoBucks()
        {
            melsavoBucks = 0;
            turnSkullObj.SkullBucks.transform.parent.parent.gameObject.SetActive(true);
            AddToMelsavoBucks(Statics.defaultMelsavoBucks);
        }

        /// <summary>
        /// The level check makes a second call for the same player a no-op. The baserunner is
        /// removed from its tile before the swap, and the killer token takes over the baserunner's
        /// world position.
        /// </summary>
        public void TransformPlayerToKiller(int currentTurn, bool fromAttack)
        {
            if (myTurnId == currentTurn && level != Level.KILLER)
            {
                OnRemovePlayerFromTile(playerObjects[0].obj);
                level = Level.KILLER;
                playerObjects[0].obj.SetActive(false);
                playerObjects[1].obj.SetActive(true);
                playerObjects[1].obj.transform.position = playerObjects[0].obj.transform.position;

                FocusCameraForExpression();

                if (fromAttack)
                {
                    // After an attack the index is remapped with GetTileForReverseDirection,
                    // because killers count tiles in the other direction from baserunners.
                    currentTileIndex = playerController.GetTileForReverseDirection(currentTileIndex);
                }
                Instantiate(ParticleController.instance.FindObject("ConvertToKiller"), PlayerLevelObject.obj.transform);
                Utils.PlaySound("BaseRunnerToKiller");
            }
        }

        /// <summary>
        /// Unlike the killer transform, this has no guard and no effects. Callers place the token
        /// on its tile afterwards with AddToTile.
        /// </summary>
        public void TransformPlayerToBaseRunner()
        {
            OnRemovePlayerFromTile(playerObjects[1].obj);

            level = Level.BASERUNNER;
            playerObjects[0].obj.SetActive(true);
            playerObjects[1].obj.SetActive(false);

            playerObjects[0].obj.transform.position = playerObjects[1].obj.transform.position;
        }

        bool HasPlayerCamera()
        {
            for (int i = 0; i < playerObjects.Count; i++)
            {
                if(playerController.PlayerCamera.transform.IsChildOf(playerObjects[i].obj.transform))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The camera is parented to the given object. It copies the world position and the local
        /// rotation and scale of the object's first child, so the object must have a child at index
        /// 0. A depth of 2 puts it above lower-depth cameras.
        /// </summary>
        public void FocusPlayerCamera(GameObject obj)
        {
            Camera playerCamera = playerController.PlayerCamera;
            playerController.PlayerCamera.enabled = true;
            playerCamera.transform.SetParent(obj.transform);

            Transform cameraTransform = obj.transform.GetChild(0);
            playerCamera.transform.position = cameraTransform.position;
            playerCamera.transform.localEulerAngles = cameraTransform.localEulerAngles;
            playerCamera.transform.localScale = cameraTransform.localScale;

            OnFreezeCamYPos();
            playerCamera.depth = 2;
        }

        /// <summary>
        /// This uses the same parenting as FocusPlayerCamera, but at a fixed local offset with a
        /// narrow 30-degree view, framing the live token for expressions and the killer transform.
        /// </summary>
        public void FocusCameraForExpression()
        {
            Camera playerCamera = playerController.PlayerCamera;
            playerController.PlayerCamera.enabled = true;

            GameObject obj = PlayerLevelObject.obj;
            Transform cameraTransform = obj.transform.GetChild(0);

            playerCamera.transform.SetParent(obj.transform);
            playerCamera.transform.localEulerAngles = cameraTransform.localEulerAngles;
            playerCamera.transform.localPosition = new Vector3(-0.01f,0.220f,-0.41f);
            playerCamera.depth = 2;
            playerCamera.fieldOfView = 30;
        }

        /// <summary>
        /// Only the player on turn collects. The other instances just log the amounts.
        /// </summary>
        void CollectAmountFromBank(int currentTurn,int amount)
        {
            print("Amount==" + amount+ "skullbucks=="+ melsavoBucks + "="+ currentTurn);
            if (myTurnId == currentTurn)
            {
                print("Amount==" + currentTurn);
                AddToMelsavoBucks(amount);
            }
        }

        /// <summary>
        /// Once the coin animation ends, the tile the player stands on (looked up by its zero-based
        /// index) is checked for an attack.
        /// </summary>
        void CoinCollectionAnimationFinished(int currentTurn)
        {
            if (myTurnId == currentTurn)
            {
                GameObject collidedTile = playerController.GetTile(currentTileIndex);
                OnCheckTileAttack(collidedTile, PlayerLevelObject.obj.GetComponent<PlayerObj>(), myTurnId);
            }
        }

        /// <summary>
        /// Colours without a keeper particle are skipped.
        /// </summary>
        void ShowKeeperParticle(bool on)
        {
            if (keeperParticle != null)
            {
                keeperParticle.SetActive(on);
            }
        }

        /// <summary>
        /// Inactive colours never become AI. In computer-versus-computer mode every active player
        /// is AI. In the two player-versus-computer modes, every active player except the local one
        /// is AI. isMyPlayer must already be set.
        /// </summary>
        void SetIsAIPlayer(GameMode mode)
        {
            if (!isActive)
            {
                return;
            }
            if (mode == GameMode.COMPUTER_VS_COMPUTER || ((mode == GameMode.PLAYER_VS_COMPUTER || mode == GameMode.VS_COMPUTER) && !isMyPlayer))
            {
                isAIPlayer = true;
                turnSkullObj.AI_Indicator.transform.localScale = Vector3.one;
            }
        }
        /// <summary>
        /// Marks the local colour. The real-bucks view starts from 0 as the old value.
        /// </summary>
        void SetMyPlayer(PlayerColor color)
        {
            if (playerColor == color)
            {
                isMyPlayer = true;
                OnUpdateRealMelsavoBucksView(playerController.RealSkullybucks, 0);
            }
        }
        #endregion

        #region BoardCollisions   
        /// <summary>
        /// The argument is not read. The method only signals the end of the turn.
        /// </summary>
        public void EndPlayerTurn(object obj)
        {
            //Invoke this function on received event - Player Move Complete/ On Card Finished
            OnPlayerTurnCompleted(); 
        }

        /// <summary>
        /// The dice value is cleared first, so a card type that matches no case moves 0 spaces. A
        /// jailed player who draws anything but a get-out-of-jail card loses the turn instead.
        /// </summary>
        void CardSelected(CardType type , int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            diceValue = 0;
            if (type != CardType.GET_OUT_OF_JAIL && inJailZone)
            {
                SkipTurnToReleaseFromJail(currentTurnId);
                return;
            }

            switch (type)
            {
                // Killers are exempt from jail. Baserunners are sent through the arrest audio.
                case CardType.GO_TO_JAIL:
                    if (level == Level.KILLER)
                    {
                        PlayerExemptedToJail(currentTurnId);
                    }
                    else
                    {
                        SendPlayerToJail(currentTurnId);
                    }
                    return;
                // The move is flagged complete first, so the later UseGOJCard does not enter its
                // two-second wait.
                case CardType.GET_OUT_OF_JAIL:
                    bool onTimerEnds = isMyPlayer || isAIPlayer;
                    playerMoveHelper.isMoveCompleted = true;
                    OnProcessGetOutOfJailCard(onTimerEnds);
                    break;
                case CardType.MOVE_1_BASE:
                    // Base cards convert a base count into a tile distance through NextBase. Space
                    // cards use their number directly as the dice value.
                    diceValue = playerController.NextBase(currentTileIndex, level, 1);
                    break;
                case CardType.MOVE_2_BASE:
                    diceValue = playerController.NextBase(currentTileIndex, level, 2, true);
                    break;
                case CardType.MOVE_3_BASE:
                    diceValue = playerController.NextBase(currentTileIndex, level, 3, true);
                    break;
                case CardType.MOVE_1_SPACE:
                    diceValue = 1;
                    break;
                case CardType.MOVE_3_SPACE:
                    diceValue = 3;
                    break;
                case CardType.MOVE_5_SPACE:
                    diceValue = 5;
                    break;
            }

            // Only the get-out-of-jail card hands over to the jail UI. Every other card that
            // reaches here moves with its value.
            if (type != CardType.GET_OUT_OF_JAIL)
            {
                CompletePlayerMove();
            }
        }

        /// <summary>
        /// A true result means the attack is settled here: the victim was eliminated, or it paid
        /// and the follow-up move finished. A false result means it continues elsewhere, either
        /// through OnCheckPrevTileAttack or through a real-bucks decision.
        /// </summary>
        public bool OnAttack(int attackingPlayerTurnId,Level attackingPlayerLevel ,int tileIndex)
        {
            Debug.Log("OnAttack");
            int fee = Statics.atackFee;
            // A killer landing on a baserunner eliminates it outright, whatever the balance.
            // Elimination itself is delayed by Eleminated's 1.5-second wait.
            if (attackingPlayerLevel == Level.KILLER && level == Level.BASERUNNER)
            {
                Debug.Log("11");
                Eleminated("Skuller Attacked Baserunner");
                return true;
            }
            bool playersOfSameLevel = attackingPlayerLevel == level;
            // When the fee can be covered, for example a balance of 150 against a fee of 100, it
            // is paid from in-game bucks. Same-level players are sent back a base.
            if (melsavoBucks >= fee)
            {
                Debug.Log("22");
                return PayAndSaveFromAttack(attackingPlayerTurnId, false, playersOfSameLevel, tileIndex);
            }
            Debug.Log("33");

            if (isAIPlayer)
            {
                Debug.Log("44");
                // A computer player has no wallet to offer, so it goes out as a person who can't pay does.
                Eleminated("Not enough Skullbucks to save");
                return true;
            }
            Debug.Log("55");
            // A short human player is offered real bucks. This returns false because the decision
            // arrives later through UseRealMelsavoBucks.
            PerformRealBucksUsage(attackingPlayerTurnId, attackingPlayerLevel, tileIndex);
            return false;
        }

        /// <summary>
        /// Only the local user's client builds the request, since only it holds the real balance.
        /// </summary>
        void PerformRealBucksUsage(int attackingPlayerTurnId, Level attackingPlayerLevel, int tileIndex)
        {
            if (!isMyPlayer)
            {
                return;
            }
            int fee = Statics.atackFee;
            bool playersOfSameLevel = attackingPlayerLevel == level;
            int amount;
            // When the real balance can't cover the gap, the amount is set to -1.
            // UseRealMelsavoBucks treats any amount of 0 or less as elimination.
            if (!IsRealMelsavoBucksUsageAllowed(fee, out amount))
            {
                amount = -1;
            }

            AttackInfo attackInfo = new AttackInfo(amount, myTurnId, attackingPlayerTurnId, tileIndex, playersOfSameLevel);
            OnPerformRealBucksUsage(attackInfo);
        }

        /// <summary>
        /// The attacker's instance is always credited the full fee, even when the victim only paid
        /// part of it.
        /// </summary>
        bool PayAndSaveFromAttack(int attackingPlayerTurnId, bool realAmountUsed , bool playersOfSameLevel, int tileIndex)
        {
            bool status = true;
            int attackPayAmount = Statics.atackFee;
            // When real bucks covered the gap, the victim pays its whole remaining in-game
            // balance. For example, with a fee of 100 and a balance of 40, it pays 40 and ends at
            // 0, while the real bucks covered the other 60.
            int amountToPay = realAmountUsed ? melsavoBucks : attackPayAmount;
            AddToMelsavoBucks(-amountToPay);

            // Same-level victims, and any victim at tile index 91, retreat to the previous base.
            // Their retreat can defer the outcome.
            if (playersOfSameLevel || currentTileIndex == 91)
            {
                status = GoPreviousBase(attackingPlayerTurnId, tileIndex);
            }
            else
            {
                // Otherwise the victim is re-seated on its current tile. Adding 1 turns the
                // zero-based index back into the one-based index AddPlayerToTile expects.
                AddPlayerToTile(currentTileIndex + 1);
            }
            OnAddAttackingFee(attackPayAmount, attackingPlayerTurnId);
            return status;
        }

        /// <summary>
        /// The required amount is the fee minus the in-game balance. For example, a fee of 100 and
        /// a balance of 40 require 60, and usage is allowed when the real balance is at least 60.
        /// </summary>
        bool IsRealMelsavoBucksUsageAllowed(int fee, out int realBucksRequired)
        {
            int _realBucks = playerController.RealSkullybucks;
            realBucksRequired = fee - melsavoBucks;
            return _realBucks >= realBucksRequired;
        }

        /// <summary>
        /// Takes a one-based base index and fetches tile index - 1. The live token is snapped to
        /// that tile before the helper registers it there.
        /// </summary>
        GameObject AddPlayerToTile(int nextBaseIndex)
        {
            GameObject nextTile = playerController.GetTile(nextBaseIndex - 1);
            PlayerLevelObject.obj.transform.position = nextTile.transform.position;
            playerMoveHelper.AddToTile(nextTile, PlayerLevelObject.obj, nextBaseIndex);
            return nextTile;
        }

        /// <summary>
        /// A true result means the move finished normally. A false result means an attack check or
        /// the end of the game took over.
        /// </summary>
        public bool GoNextBase(int nxt = 1)
        { 
            int endIndex = playerController.GetNextUnoccupiedBaseIndex(currentTileIndex, level, nxt);
            int lastBase = playerController.GetLastBaseIndex(level);

            bool supplyMoney = false;

            Debug.Log("1");
            // A baserunner that would pass its last base stops on it. It is flagged so the landing
            // is checked for an attack instead of turning the player into a killer.
            if (level == Level.BASERUNNER && endIndex > lastBase)
            {
                endIndex = lastBase;
                supplyMoney = true;
                Debug.Log("2");
            }

            // The stored index is one below the base index, to match how AddPlayerToTile looks
            // tiles up.
            currentTileIndex = endIndex - 1;
            GameObject nextTile = AddPlayerToTile(endIndex);

            // Landing exactly on the last base is what changes the game. A baserunner that didn't
            // overshoot becomes a killer, and a killer ends the game for its turn id and team.
            if (endIndex == lastBase)
            {
                if (level == Level.BASERUNNER)
                {
                    if (supplyMoney)
                    {
                        Debug.Log("3");
                        OnCheckTileAttack(nextTile, PlayerLevelObject.obj.GetComponent<PlayerObj>(), myTurnId);
                        return false;
                    }
                    else
                    {
                        Debug.Log("4");
                        // Converting swaps the live token, so the new killer object is registered
                        // on the same tile again.
                        TransformPlayerToKiller(myTurnId, false);
                        OnPlayRandomSkullLaughOnly();
                        playerMoveHelper.AddToTile(nextTile, PlayerLevelObject.obj, endIndex);
                    }
                }
                else
                {
                    Debug.Log("3");
                    OnEndGame(myTurnId, teamId, playerController.IsTeamPlay);
                    return false;
                }
            }
            return true;
        }        

        /// <summary>
        /// With no arguments this is the plain step back used when leaving jail. Attack callers
        /// pass the attacker and tile so a deferred check can resolve them. End indices below 1 are
        /// clamped to 1.
        /// </summary>
        public bool GoPreviousBase(int attackingPlayerTurnId = 0, int tileIndex = -1)
        {
            int endIndex = playerController.GetPreviousUnoccupiedBaseIndex(currentTileIndex, 1);
            if (endIndex < 1)
            {
                endIndex = 1;
            }

            int startIndex = currentTileIndex + 1;
            int baseRunnerIndex = playerController.GetLastBaseIndex(Level.BASERUNNER);
            bool supplyMoney = false;

            // A killer that would retreat from above the baserunner's last base to below it stops
            // on that base. The landing is checked for an attack and the method returns false.
            if (level == Level.KILLER && endIndex < baseRunnerIndex && startIndex > baseRunnerIndex)
            {
                endIndex = baseRunnerIndex;
                supplyMoney = true;
            }

            currentTileIndex = endIndex - 1; 
            GameObject nextTile = AddPlayerToTile(endIndex);

            if (supplyMoney)
            {
                OnCheckPrevTileAttack(nextTile, PlayerLevelObject.obj.GetComponent<PlayerObj>(), attackingPlayerTurnId, tileIndex);
                return false;
            }

            // A killer that ends below index 91 reverts to baserunner. The baserunner token is
            // then registered on the same tile.
            if (endIndex < 91 && level == Level.KILLER)
            {
                TransformPlayerToBaseRunner();
                playerMoveHelper.AddToTile(nextTile, PlayerLevelObject.obj, endIndex);
            }
            return true;
        }

        /// <summary>
        /// The local user's roll animation gets the old balance and the change before the sum is
        /// applied. Negative amounts subtract, and nothing stops the balance from going below zero.
        /// </summary>
        public void AddToMelsavoBucks(int amount)
        {
            if (isMyPlayer)
            {
                OnStartRollAnimation(1, melsavoBucks, amount);
            }
            melsavoBucks += amount;
            bool hasMoney = melsavoBucks > 0;
            if (!isMyPlayer)
            {
                // The borrow view is updated only for other players' instances. It reports whether
                // that player holds more than zero, together with their team.
                OnSetBorrowMoneyView(hasMoney,teamId);
            }
            turnSkullObj.SkullBucks.transform.GetComponentInChildren<Text>().text = melsavoBucks.ToString();
        }

        /// <summary>
        /// Applies a balance change from an RPC to the addressed player only.
        /// </summary>
        void MelsavoBucksRPCReceived(int currentTurn, int amtRecived)
        {
            if (myTurnId == currentTurn)
            {
                AddToMelsavoBucks(amtRecived);
            }
        }
        #endregion

        #region Melsavo Status
        /// <summary>
        /// Only the player on turn shows the clock. It fills with the elapsed fraction: a total of
        /// 30 with 12 remaining gives 0.6. A total of 0 makes the float division yield NaN or
        /// infinity rather than throw.
        /// </summary>
        public void UpdatePlayerTimer(float timeRemaining, float totalTime, int currentTurn)
        {
            if (currentTurn == myTurnId)
            {
                turnSkullObj.Timer.transform.localScale = Vector3.one;
                turnSkullObj.Clock.fillAmount = (totalTime - timeRemaining) / totalTime;

            }
            else
            {
                turnSkullObj.Timer.transform.localScale = Vector3.zero;
            }
        }

        void SendPlayerToJail(int currentPlayerTurn)
        {
            if (myTurnId != currentPlayerTurn)
            {
                return;
            }
            // The audio index is the turn id minus one. The actual jailing waits for the audio
            // callback.
            SkullAnimationController.instance.PlayJailArrestedAudio((currentPlayerTurn - 1), PlayJailEffectAndMoveToJail);
        }

        void PlayerExemptedToJail(int currentPlayerTurn)
        {
            if (myTurnId != currentPlayerTurn)
            {
                return;
            }
            // The turn ends only after the exemption audio finishes.
            SkullAnimationController.instance.PlayPlayerExemptedToJailAudio(OnPlayerExemptedToJailAudioCompleted);
        }

        void OnPlayerExemptedToJailAudioCompleted()
        {
            OnPlayerTurnCompleted();
        }

        /// <summary>
        /// A killer is never jailed, and its turn just ends. A baserunner is flagged as jailed
        /// before the helper moves its token to jail.
        /// </summary>
        void PlayJailEffectAndMoveToJail()
        {
            if (level == Level.KILLER)
            {
                OnPlayerTurnCompleted();
                return;
            }
            inJailZone = true;
            playerMoveHelper.MovePlayerToJail(PlayerLevelObject.obj);
        }

        /// <summary>
        /// Keeping the card still costs the turn. A jailed player also counts it toward the
        /// three-skip release.
        /// </summary>
        void HoldGOJCard(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            numberOfGOJCards++;
            UpdateGOJCardView();

            if (inJailZone)
            {
                SkipTurnToReleaseFromJail(currentTurnId);
            }
            else
            {
                OnPlayerTurnCompleted();
            }
        }

        void SkipGOJCard(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            OnPlayerTurnCompleted();
        }

        /// <summary>
        /// With a card in hand, the move is flagged complete and the use prompt opens, driven by
        /// this client for the local or computer player. Without one, the turn ends.
        /// </summary>
        void CheckGOJExists(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            if (numberOfGOJCards > 0)
            {
                playerMoveHelper.isMoveCompleted = true;
                bool onTimerEnds = isMyPlayer || isAIPlayer;
                OnProcessUseGOJ(onTimerEnds);
            }
            else
            {
                OnPlayerTurnCompleted();
            }
        }
        /// <summary>
        /// Every client shows the dice UI for the player on turn. The release-from-jail choices
        /// only appear on the client that controls a jailed player.
        /// </summary>
        void ShowPlayerOptions(int currentTurnId, bool on, bool isReroll, bool isAutoPlay)
        {
            if (myTurnId == currentTurnId)
            {
                RollDiceParams rollDiceParams = new RollDiceParams(inJailZone, on, numberOfGOJCards, isReroll, isAutoPlay,level,myTurnId);
                OnShowDiceUI(rollDiceParams);

                if (inJailZone)
                {
                    
                    if (isMyPlayer || isAIPlayer)
                    {
                        // The pay option is offered only when the balance is above 500, the amount
                        // PayToBank later deducts.
                        bool melsavoBucksStatus = melsavoBucks > 500;
                        OnSetPlayerName(playerColor.ToString());
                        // Turns left before automatic release. After one skip, 3 - 1 shows 2.
                        int remainingTurnCount = 3 - consecutiveTurnsSkipped;

                        OnShowReleaseFromJailUI(numberOfGOJCards, melsavoBucksStatus, isAutoPlay,remainingTurnCount);
                    }
                }                
            }
        }

        void ResetConsecutiveTurnsSkipped()
        {
            consecutiveTurnsSkipped = 0;
        }

        /// <summary>
        /// Leaving jail resets the skip count, clears the flag, steps back one base with no
        /// attacker and ends the turn.
        /// </summary>
        void GoOutOfJail()
        {
            ResetConsecutiveTurnsSkipped();
            inJailZone = false;
            GoPreviousBase();
            OnPlayerTurnCompleted();
        }

        /// <summary>
        /// Deducts 500 from the balance and leaves jail straight away.
        /// </summary>
        void PayToBank(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            AddToMelsavoBucks(-500);
            GoOutOfJail();
        }

        void SkipTurnToReleaseFromJail(int currentTurnId)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            consecutiveTurnsSkipped++;

            // Release happens on the third skip. Counts 1 and 2 just end the turn, and at 3 the
            // count is reset before GoOutOfJail.
            if (consecutiveTurnsSkipped == 3)
            {
                consecutiveTurnsSkipped = 0;
                GoOutOfJail();
            }
            else
            {
                OnPlayerTurnCompleted();
            }
        }
        
        /// <summary>
        /// A coroutine retry lands here. The boxed turn id is unboxed and the wait check is run
        /// again.
        /// </summary>
        void CallUseGOJAfterWait(object data)
        {
            UseGOJCard((int)data, true);
        }

        /// <summary>
        /// The card is added and used at once, so the count ends where it started.
        /// </summary>
        void UseImmediateGOJCard(int currentTurnId, bool waitForMoveComplete)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            numberOfGOJCards++;
            UseGOJCard(currentTurnId, waitForMoveComplete);
        }

        void UseGOJCard(int currentTurnId, bool waitForMoveComplete)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            // Until the token's move completes, the use is retried every two seconds through
            // CallUseGOJAfterWait. No card is spent while waiting.
            if (waitForMoveComplete && !playerMoveHelper.isMoveCompleted)
            {
                CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
                cWorker.OnCoroutineCompleted += CallUseGOJAfterWait;
                cWorker.objData = currentTurnId;
                cWorker.StartWaitCoroutine(2);
                return;
            }

            // The card is spent before acting. A jailed baserunner leaves jail, and anyone else
            // moves to the next base.
            numberOfGOJCards--;
            UpdateGOJCardView();

            if (level == Level.BASERUNNER && inJailZone)
            {
                GoOutOfJail();
            }
            else
            {
                diceValue = playerController.NextBase(currentTileIndex, level, 1);
                CompletePlayerMove();
            }
        }
        /// <summary>
        /// Records doubles for this turn, for MovePlayer's jail check.
        /// </summary>
        void SameDicesRolled(int currentTurnId, bool sameValue)
        {
            if (myTurnId != currentTurnId)
            {
                return;
            }
            bothDiceWithSameValue = sameValue;
        }

        #endregion 

        #region Player Actions
        void PlayerLeftRoom(Photon.Realtime.Player _photonPlayer)
        {
            if (photonPlayer == _photonPlayer)
            {
                SetPlayerOutOfGamePlay();
            }
        }

        void SetPlayerOutOfGamePlay()
        {
            isActive = false;
        }

        /// <summary>
        /// Matches by the userId custom property, which must parse as an integer. A true status
        /// removes the player as a disconnect, and false puts them back in play.
        /// </summary>
        void SetPlayerDisconnected(Photon.Realtime.Player _photonPlayer,bool status)
        {
            if (int.Parse(_photonPlayer.CustomProperties["userId"].ToString()) == userId)
            {
                if (status)
                    PlayerExitGame(userId, myTurnId, playerController.CurrentTurn, "Player disconnected from server");
                else
                {
                    // Back in the room: in play again, on the tile it left.
                    ActivatePlayer(playerColor.ToString());
                    SetPlayerOnReconnect();
                }
            }
        }

        /// <summary>
        /// Only the local user's instance decides. A team win goes by team id, and a solo win by
        /// the turn id that ended the game.
        /// </summary>
        void EndGame(int currentTurnId, int winnerTeamId,bool isTeamPlay)
        {
            if (!isMyPlayer)
            {
                return;
            }
            bool myUserWon = false;
            if (isTeamPlay && teamId == winnerTeamId)
            {
                myUserWon = true;
            }
            else if (!isTeamPlay && currentTurnId == myTurnId)
            {
                myUserWon = true;
            }
            // The result is announced after a one-second wait, with the win flag carried in
            // objData.
            CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
            cWorker.OnCoroutineCompleted += WaitAndDeclareWinner;
            cWorker.objData = myUserWon;
            cWorker.StartWaitCoroutine(1);
        }

        /// <summary>
        /// The message is fixed whichever event started EndGame.
        /// </summary>
        void WaitAndDeclareWinner(object data)
        {
            bool myUserWon = (bool)data;
            OnDeclareWinner(myUserWon, "Base 1 reached by skuller");            
        }

        /// <summary>
        /// Computer players are matched by turn id and humans by user id. The isActive guard makes
        /// repeated exits for the same player do nothing.
        /// </summary>
        void PlayerExitGame(int userId, int eleminatedPlayerTurnId, int turnId, string message)
        {
            Debug.Log("PlayerExitGame");
            if (isAIPlayer)
            {
                if (myTurnId != eleminatedPlayerTurnId)
                {
                    return;
                }
            }
            else
            {
                if (this.userId != userId)
                {
                    return;
                }
            }
            if (!isActive)
            {
                return;
            }
            isActive = false;
            OnRemovePlayerFromTile(PlayerLevelObject.obj);
            ShowPlayerObject();
            // The local user leaving is shown as a loss, and Photon is disconnected.
            if (isMyPlayer)
            {
                OnDeclareWinner(false, message);
                PhotonNetwork.Disconnect();
            }
            
            // When the leaver held the turn, the zoom is reset now and again after four seconds
            // with the same zoom count, and the turn passes on. Otherwise only the master client
            // checks whether the game is over.
            if (myTurnId == turnId)
            {
                CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
                cWorker.OnCoroutineCompleted += WaitAndCheckForZoomHang;
                cWorker.objData = ZoomCamera.zoomCount;
                cWorker.StartWaitCoroutine(4);
                OnResetZoomedCamera(true,ZoomCamera.zoomCount);
                OnPlayerTurnCompleted();
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                OnCheckGameOver(message);
            }
        }

        /// <summary>
        /// Second zoom reset, using the count captured when the exit happened.
        /// </summary>
        void WaitAndCheckForZoomHang(object data)
        {
            int zoomCount = (int)data;
            OnResetZoomedCamera(false,zoomCount);
        }

        /// <summary>
        /// The message is shown at once, and elimination is sent 1.5 seconds later with the same
        /// text.
        /// </summary>
        void Eleminated(string msg)
        {
            Utils.CreateStatusMessage(msg);
            CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
            cWorker.objData = msg;
            cWorker.OnCoroutineCompleted += OnMessageshowComplete;
            cWorker.StartWaitCoroutine(1.5f);
        }
        /// <summary>
        /// Only the client controlling this player sends the RPC, so it goes out once.
        /// </summary>
        void OnMessageshowComplete(object obj)
        {
            if (isMyPlayer || isAIPlayer)
            {
                OnSendPlayerEliminatedRPC(userId, myTurnId,playerController.CurrentTurn, obj.ToString());
            }
        }

        /// <summary>
        /// A turn timeout marks the player as disconnected and reports it as permanent.
        /// </summary>
        void TimeOut(int turnId)
        {
            if (myTurnId != turnId)
            {
                return;
            }
            isDisconnected = true;
            OnPlayerDisconnectedFromGame(userId, myTurnId, PlayerDisconnectionScenarios.PERMANENT_DISCONNECTED);
        }
        #endregion

        #region Purchase Base

        /// <summary>
        /// The turn check keeps only the buyer's instance updating its owned base.
        /// </summary>
        void BuyBase(int tileIndex, int turnId)
        {
            if (myTurnId == turnId)
            {
                OnUpdatePurchasedBase(PlayerLevelObject.obj.GetComponent<PlayerObj>(), tileIndex, turnId);
            }
        }
        /// <summary>
        /// Hooked to the shared static action in Awake. Only the attacker's instance is credited.
        /// </summary>
        void AddAttackingFee(int attackFee, int turnId)
        {
            if (myTurnId == turnId)
            {
                AddToMelsavoBucks(attackFee);
            }
        }

        /// <summary>
        /// Returns false when the follow-up move handed control to an attack check or to the end of
        /// the game.
        /// </summary>
        public bool MoveAttackingPlayer(Level attackedPlayerLevel)
        {
            Debug.Log("MoveAttackingPlayer>>attackedPlayerLevel="+ attackedPlayerLevel+ " my level="+ level);
            bool attackCompleted = true;
            // Beating a same-level player moves the attacker on one base.
            if (attackedPlayerLevel == level)
            {
                attackCompleted = GoNextBase();
                Utils.PlaySound("KilsBaserunner");
            }
            else if (attackedPlayerLevel == Level.KILLER && level == Level.BASERUNNER)
            {
                // The last base is read before the transform, so it is the baserunner's base, not
                // the killer's.
                int lastBaseIndex = playerController.GetLastBaseIndex(level);
                TransformPlayerToKiller(myTurnId, true);
                
                // Right after the transform, standing one tile short of that base snaps the player
                // onto it. Otherwise the player advances two bases.
                if (currentTileIndex == (lastBaseIndex - 1))
                {
                    AddPlayerToTile(lastBaseIndex);
                }
                else
                {
                    attackCompleted = GoNextBase(2);
                }
            }
            else if (attackedPlayerLevel == Level.BASERUNNER && level == Level.KILLER)
            {
                // A killer beating a baserunner stays on the tile it already holds, since the
                // index is zero-based and AddPlayerToTile subtracts one.
                AddPlayerToTile(currentTileIndex + 1);
            }
            return attackCompleted;
        }

        /// <summary>
        /// Puts the live token back at the stored index with a zero-length move.
        /// </summary>
        public void SetPlayerOnReconnect()
        {
            MoveDetails moveDetails = new MoveDetails(0, PlayerLevelObject, currentTileIndex);
            playerMoveHelper.MovePlayerOnReconnect(moveDetails);
        }

        /// <summary>
        /// Compares user ids as strings. Only the master client, and only when the rejoining player
        /// holds the turn, asks for the reconnect RPC.
        /// </summary>
        void CurrentPlayerJoinedRoom(Photon.Realtime.Player newPlayer, int currentTurn)
        {
            if (newPlayer.CustomProperties["userId"].ToString() != userId.ToString())
            {
                return;
            }
            if (myTurnId == currentTurn && PhotonNetwork.IsMasterClient)
            {
                OnSendRPCToReconnectPlayer(userId);
            }
        }

        /// <summary>
        /// True only in killer form with a face avatar, which is when avtarPlayer is the live
        /// token.
        /// </summary>
        public bool IsAvtarActive()
        {
            if (level == Level.KILLER && avatarId > -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The camera is framed for any killer, but the expression only plays on a face avatar.
        /// </summary>
        public void PlayExpression(Expression exp)
        {
            if (level == Level.KILLER)
            {
                FocusCameraForExpression();
                if (IsFaceAvatar)
                {
                    OnPlayExpression(avtarPlayer, exp);
                }
            }
        }

        /// <summary>
        /// Only a jailed player on turn re-enters MovePlayer, which then applies the jail rules.
        /// </summary>
        void JailMovementOnDiceZoomOut(int currentTurnId)
        {            
            if (myTurnId == currentTurnId && inJailZone)
            {
                MovePlayer(currentTurnId);
            }
        }

        /// <summary>
        /// The fee is taken before the move. WaitAndGoToNextBase then waits for the token to
        /// settle.
        /// </summary>
        void PurchaseBaseCompleted(int playerTurnId, int purchaseFee)
        {
            if(myTurnId != playerTurnId)
            {
                return;
            }
            AddToMelsavoBucks(-purchaseFee);
            WaitAndGoToNextBase(null);
        }

        /// <summary>
        /// Returns the camera before passing the turn.
        /// </summary>
        void PassUserTurn()
        {
            playerMoveHelper.ResetCamera();
            OnPlayerTurnCompleted();
        }

        /// <summary>
        /// Polls every two seconds until the move completes. The turn passes only when GoNextBase
        /// finishes normally; otherwise the raised attack or end-game event carries on.
        /// </summary>
        void WaitAndGoToNextBase(object data)
        {
            if (playerMoveHelper.isMoveCompleted)
            {
                if (GoNextBase())
                {
                    PassUserTurn();
                }
            }
            else
            {
                CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
                cWorker.OnCoroutineCompleted += WaitAndGoToNextBase;
                cWorker.StartWaitCoroutine(2);
            }
        }

        void UpdateGOJCardView()
        {
            if (isMyPlayer)
            {
                OnUpdateGOJCardView(numberOfGOJCards);
            }
        }

        /// <summary>
        /// Unpacks the "tile~turn~flag" string built in AttackTeamPlayer. Its parts must keep that
        /// order and parse as int, int and bool.
        /// </summary>
        void CallAttackTeamPlayer(object data)
        {
            string[] strData = data.ToString().Split("~".ToCharArray());
            int tileIndex = int.Parse(strData[0]);
            int turnId = int.Parse(strData[1]);
            bool attack = bool.Parse(strData[2]);
            AttackTeamPlayer(tileIndex, turnId, attack);
        }

        /// <summary>
        /// The attack waits, re-checking every two seconds, until the token's move completes, so it
        /// runs from the final tile.
        /// </summary>
        void AttackTeamPlayer(int tileIndex, int turnId, bool attack)
        {
            if (myTurnId == turnId)
            {
                if(!playerMoveHelper.isMoveCompleted)
                {
                    CoroutineWorker cWorker = Utils.CreateCoroutineWorker();
                    cWorker.OnCoroutineCompleted += CallAttackTeamPlayer;
                    cWorker.objData = tileIndex.ToString() + "~" + turnId.ToString() + "~" + attack.ToString();
                    cWorker.StartWaitCoroutine(2);
                }
                else
                {
                    OnPerformAttackForTeamPlayer(PlayerLevelObject.obj.GetComponent<PlayerObj>(), tileIndex, attack);
                }
            }
        }

        /// <summary>
        /// Every client applies the outcome to the addressed player's instance. The real balance is
        /// spent only on the local user's client.
        /// </summary>
        void UseRealMelsavoBucks(Config.AttackInfo attackInfo)
        {
            bool status = true;
            if (myTurnId != attackInfo.playerTurnId)
            {
                return;
            }
            // Only a positive amount saves the player. The -1 from an unaffordable request, or 0,
            // leads to elimination.
            if (attackInfo.amount > 0)
            {
                realBucksUsed += attackInfo.amount;
                if (isMyPlayer)
                {
                    int userBalance = playerController.RealSkullybucks;
                    // The balance is captured before the spend, so the view gets both the new and
                    // the old value.
                    Utils.UpdateMelsavoBucks(attackInfo.amount, false);
                    Utils.ShowLoading(false);
                    OnUpdateRealMelsavoBucksView(playerController.RealSkullybucks, userBalance);                    
                }
                // The real-bucks flag makes the victim hand over its whole in-game balance.
                // attackInfo.movePreviousBase carries the same-level result computed when the
                // request was built.
                status = PayAndSaveFromAttack(attackInfo.attackingPlayerTurnId, true, attackInfo.movePreviousBase, attackInfo.tileIndex);
            }
            else
            {
                Eleminated("Not enough Skullbucks to save");
            }
            
            // Elimination leaves the status true, so OnAttackCompleted is also raised in that
            // case. It is held back only when the retreat handed off to OnCheckPrevTileAttack.
            if (status)
            {
                OnAttackCompleted(myTurnId, attackInfo.attackingPlayerTurnId, attackInfo.tileIndex);
            }
        }

        /// <summary>
        /// The popup appears only for local teammates other than the requester, and shows the
        /// amount they could lend.
        /// </summary>
        void ProcessBorrowMoneyRequest(int playerTeamId, int requestedPlayerTurnId)
        {
            if (teamId == playerTeamId && myTurnId != requestedPlayerTurnId && isMyPlayer)
            {
                OnShowLendMoneyPopup(playerTeamId, requestedPlayerTurnId, melsavoBucks);
            }
        }

        /// <summary>
        /// Only the matching team reacts. The requester gains a positive amount, and each other
        /// instance on that team takes the amount off its balance.
        /// </summary>
        void ProcessLendMoneyResponse(int amount, int playerTeamId, int requestedPlayerTurnId)
        {
            if (teamId != playerTeamId)
            {
                return;
            }                
            if (myTurnId == requestedPlayerTurnId)
            {
                if (isMyPlayer)
                {
                    OnShowLendMoneyReceivedPopup(amount);
                }
                if (amount > 0)
                {
                    AddToMelsavoBucks(amount);
                }
            }
            else
            {
                AddToMelsavoBucks(-amount);
            }
        }
        #endregion
    }

    #endregion
}
