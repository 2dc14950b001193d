/*
 * Runs one board tile's part of a turn: it tracks which pieces stand on the tile, lays them out,
 * and decides what a landing piece triggers, from collecting money and jail to attacks, base
 * purchases and the base 12 event. Every tile subscribes to the same static events from
 * PlayerMoveHelper, PhotonRPCController and Player, so each handler first checks that the event
 * names this tile, either by GameObject or by locatorIndexes[0]. Most steps are chained
 * asynchronously through coroutine waits, a DOTween sequence and audio callbacks. The tile's task
 * ends with OnTileTaskCompleted, or with OnPlayRandomSkullLaugh when the skull-laugh flag is set.
 * An attack keeps its opponents, progress counter and pending acknowledgements in fields shared by
 * those callbacks, and PerformAttack resets them, so they always describe the latest attack on the
 * tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using LorvoNex;

public class BoardTile : MonoBehaviour
{
    public Config.TileType type;
    public string tileName;
    /// <summary>
    /// Awake forces this to true for BASE and JAIL_ZONE tiles; for other types the inspector value
    /// stands.
    /// </summary>
    public bool isSquareTile;
    /// <summary>
    /// Amount passed with OnCollectAmountFromBank when a move ends on a COLLECT_SPACE tile.
    /// </summary>
    public int collectAmount;
    /// <summary>
    /// Bases 1 and 12 raise their own events, and ChkForBaseBuy offers a purchase only on bases 2
    /// to 5 and 7 to 11.
    /// </summary>
    public int baseNumber;
    public int turnAngle;
    /// <summary>
    /// Only the first entry is read; it is the index that network and player events use to address
    /// this tile, and the handlers that test Count return early on an empty list.
    /// </summary>
    public List<int> locatorIndexes;
    /// <summary>
    /// Pieces on the tile in arrival order; AddPlayerToTile appends, and the attack code treats the
    /// last entry as the attacker.
    /// </summary>
    public List<PlayerObj> playerObjLst = new List<PlayerObj>();

    public delegate void CollectAmountFromBank(int turn, int amount);
    public delegate void HitEnemyPlayer(List<GameObject> players);
    public delegate void TileTaskCompleted();

    /// <summary>
    /// These static events and actions are raised without a null check, so each needs a listener
    /// before a tile raises it.
    /// </summary>
    public static event TileTaskCompleted OnTileTaskCompleted;
    public static event CollectAmountFromBank OnCollectAmountFromBank;
    public static event HitEnemyPlayer OnHitEnemyPlayer;
    public static Action<int,int,bool> OnBase1Reached;
    public static Action<int, bool> OnBase12Reached;
    public static Action<int,int, bool> OnShowBuyBasePopup;
    public static Action<int, Config.Level, int> OnAttack;
    public static Action<Config.CameraAnimations> OnJailZoneZoomIn;
    public static Action OnJailZoneZoomOut;
    public static Action OnResetCamera;
    public static Action OnPlayRandomSkullLaugh;
    public static Action<int, int, bool> OnAttackTeamPlayer;
    /// <summary>
    /// Every tile also listens to this in Awake, so the tile where a chained attack began receives
    /// the acknowledgement when it finishes elsewhere.
    /// </summary>
    public static Action<int, int, int> OnAttackCompleted;
    public static Action<int, int> OnPurchaseBaseCompleted;
    public static Action<int> OnSendPlayerToJail;
    public static Action<int> OnPlayerExemptedToJail;

    /// <summary>
    /// Turn ids of attacked players whose OnAttack returned false; the attacker moves on only once
    /// this list is empty.
    /// </summary>
    List<int> playersAckLeftForAttack;
    /// <summary>
    /// Rebuilt from playerObjLst before each attack; atcCount indexes into it while the attack
    /// runs.
    /// </summary>
    List<PlayerObj> oponentPlayers;
    /// <summary>
    /// Anger and Sad expressions played before an attack that starts on this tile; OnKillComplete
    /// kills it.
    /// </summary>
    private DG.Tweening.Sequence attackExpressionsTween;
    /// <summary>
    /// Reset to BASERUNNER for each attack and raised to KILLER if any attacked piece is a KILLER,
    /// then handed to MoveAttackingPlayer.
    /// </summary>
    Config.Level attackedPlayerLevel;
    /// <summary>
    /// Position in oponentPlayers of the piece being attacked; the audio callbacks advance it one
    /// step at a time.
    /// </summary>
    int atcCount;
    /// <summary>
    /// Makes SetPlayerPositionOnOtherTiles spread pieces along the z axis instead of x.
    /// </summary>
    public bool isReverseTile;
    public bool IsBase12
    {
        get { if (baseNumber == 12) return true; else return false; }      
    }

    public bool IsBase1
    {
        get { if (baseNumber == 1) return true; else return false; }      
    }

    bool MultiplePlayerExists
    {
        get { if (playerObjLst.Count > 1) return true; else return false; }
    }

    bool AnyPlayerExists
    {
        get { if (playerObjLst.Count > 0) return true; else return false; }
    }

    private void Awake()
    {
        PlayerMoveHelper.OnAddPlayerToTile += AddPlayerToTile;
        PlayerMoveHelper.OnMoveCompleted += PerformTileTask;
        PlayerMoveHelper.OnAddPlayerToJailTile += AddPlayerToJailTile;
        PhotonRPCController.OnCancelBuyBase += CancelBaseBuy;
        LorvoNex.Player.OnUpdatePurchasedBase += BuyBase;
        LorvoNex.Player.OnRemovePlayerFromTile += RemovePlayerFromTile;
        LorvoNex.Player.OnCheckTileAttack += CheckHitEnemyForCollectTile;
        LorvoNex.Player.OnCheckPrevTileAttack += CheckHitEnemyFromPrevBase;
        LorvoNex.Player.OnPerformAttackForTeamPlayer += AttackTeamPlayer;
        LorvoNex.Player.OnAttackCompleted += AfterAttackCompleted;
        // Subscribing to its own static event lets a tile that finishes a chained attack notify
        // the tile where that attack began.
        OnAttackCompleted += AfterAttackCompleted;

        if (type == Config.TileType.BASE)
        {
            isSquareTile = true;
        }

        if (type == Config.TileType.JAIL_ZONE)
        {
            isSquareTile = true;
        }
        // tileName always mirrors the GameObject name, overwriting any inspector value.
        tileName = gameObject.name;
    }
    /// <summary>
    /// The static events hold every subscriber and would keep calling into this destroyed tile, so
    /// each subscription made in Awake is removed here.
    /// </summary>
    private void OnDestroy()
    {
        PlayerMoveHelper.OnAddPlayerToTile -= AddPlayerToTile;
        PlayerMoveHelper.OnMoveCompleted -= PerformTileTask;
        PlayerMoveHelper.OnAddPlayerToJailTile -= AddPlayerToJailTile;
        PhotonRPCController.OnCancelBuyBase -= CancelBaseBuy;
        LorvoNex.Player.OnUpdatePurchasedBase -= BuyBase;
        LorvoNex.Player.OnRemovePlayerFromTile -= RemovePlayerFromTile;
        LorvoNex.Player.OnCheckTileAttack -= CheckHitEnemyForCollectTile;
        LorvoNex.Player.OnCheckPrevTileAttack -= CheckHitEnemyFromPrevBase;
        LorvoNex.Player.OnPerformAttackForTeamPlayer -= AttackTeamPlayer;
        LorvoNex.Player.OnAttackCompleted -= AfterAttackCompleted;
        OnAttackCompleted -= AfterAttackCompleted;

    }

    void Start()
    {
    }

    /// <summary>
    /// RemoveAll also drops duplicate entries of the piece; the remaining pieces keep their current
    /// positions, as no layout runs here.
    /// </summary>
    void RemovePlayerFromTile(GameObject obj)
    {
        PlayerObj pObj = obj.GetComponent<PlayerObj>();
        if (playerObjLst.Contains(pObj))
        {
           playerObjLst.RemoveAll(x => x == pObj);
        }
    }

    /// <summary>
    /// Every tile receives this event: tiles other than currentTile drop the piece and the matching
    /// tile appends it once, so the piece ends up listed on at most one tile. A null currentTile
    /// removes it from every tile that handles the call. Each tile then lays out its own pieces
    /// again.
    /// </summary>
    void AddPlayerToTile(GameObject currentTile, GameObject obj)
    {
        PlayerObj pObj = obj.GetComponent<PlayerObj>();
        if (gameObject != currentTile && playerObjLst.Contains(pObj))
        {
            playerObjLst.RemoveAll(x => x == pObj);
        }
        if (gameObject == currentTile && !playerObjLst.Contains(pObj))
        {
            playerObjLst.Add(pObj);
        }
        ManageMultiplePlayersOnTile();
    }

    /// <summary>
    /// One piece is centred at height 0.22; two pieces on any tile, or any number on other tile
    /// types, form a line; three or more on a BASE or JAIL_ZONE tile form a two-column grid.
    /// </summary>
    public void ManageMultiplePlayersOnTile()
    {
        if (playerObjLst.Count == 0) return;

        if (!MultiplePlayerExists)
        {
            playerObjLst[0].transform.position = new Vector3(transform.position.x, 0.22f, transform.position.z);
            return;
        }


        if (type == Config.TileType.BASE || type == Config.TileType.JAIL_ZONE)
        {
            if (playerObjLst.Count > 2)
            {
                SetPlayerPositionOnBase();
            }
            else
            {
                SetPlayerPositionOnOtherTiles();
            }
        }
        else
        {
            SetPlayerPositionOnOtherTiles();
        }
    }

    /// <summary>
    /// Each position is built from the previous one. For four pieces the (x, z) offsets from the
    /// tile are (0.02, 0.02), (-0.03, 0.02), (0.02, -0.03) and (-0.03, -0.03): two columns 0.05
    /// apart, with a new row 0.05 further back after every second piece. The height comes from the
    /// tile's own position.
    /// </summary>
    void SetPlayerPositionOnBase()
    {
        float xOffset = 0.02f;
        Vector3 dirZ = Vector3.forward;
        Vector3 dirX = Vector3.right;

        Vector3 newPos = transform.position;
        newPos = newPos + dirZ * 0.02f;

        for (int i = 0; i < playerObjLst.Count; i++)
        {
            playerObjLst[i].transform.position = newPos + dirX * xOffset;
            newPos = playerObjLst[i].transform.position;
            xOffset = -0.05f;

            if ((i + 1) % 2 == 0)
            {
                newPos = newPos + dirZ * -0.05f;
                xOffset = 0.05f;
            }
        }
    }

    /// <summary>
    /// The first piece sits 0.01 times the piece count ahead of the tile centre and each next one
    /// 0.05 behind the previous; for three pieces the offsets are 0.03, -0.02 and -0.07.
    /// </summary>
    void SetPlayerPositionOnOtherTiles()
    {
        Vector3 dirX = Vector3.right;
        if (isReverseTile)
        {
            dirX = Vector3.forward;
        }

        float xOffset = 0.01f * playerObjLst.Count;

        Vector3 newPos = transform.position;
        for (int i = 0; i < playerObjLst.Count; i++)
        {
            playerObjLst[i].transform.position = newPos + dirX * xOffset;
            newPos = playerObjLst[i].transform.position;
            xOffset = -0.05f;

        }
    }

    /// <summary>
    /// Called on every tile: the JAIL_ZONE tile takes the piece, plays the jail effect and zooms
    /// the camera in, while every other tile passes null and so drops the piece.
    /// </summary>
    public void AddPlayerToJailTile(GameObject playerObj)
    {
        if (type == Config.TileType.JAIL_ZONE)
        {
            Utils.PlayParticleFx("Jail");
            AddPlayerToTile(gameObject, playerObj);
            OnJailZoneZoomIn(Config.CameraAnimations.FOCUS_JAIL_ZONE);
            // When the laugh ends, OnLaughCompleted plays the free-from-jail audio and zooms the
            // camera out once that audio finishes.
            SkullAnimationController.instance.JailSkullLaugh(OnLaughCompleted);
            
        }
        else
        {
            AddPlayerToTile(null, playerObj);
        }
    }

    void OnLaughCompleted()
    {
        Debug.Log("OnLaughCompleted");
        SkullAnimationController.instance.FreeFromJailOptionAudio(OnJailZoneZoomOut);
    }

    void JailZoomOut(object obj)
    {
        OnJailZoneZoomOut();
    }

    /// <summary>
    /// Runs only on the tile where a move ended. TRAVEL_ZONE_SPACE and types without a case finish
    /// at once through the expression step; every other outcome hands off to an event listener or
    /// the attack check, which close the task later.
    /// </summary>
    void PerformTileTask(GameObject tileObj,PlayerObj playerLevelObj, int currentTurn)
    {        
        if (gameObject != tileObj) return;

        bool completeTask = true;       
        // A KILLER on base 1 is reported, with whether the game is VS_TEAM, and returns before the
        // type switch, so no attack check runs for it.
        if (IsBase1 && playerLevelObj.myPlayer.level == Config.Level.KILLER)
        {
            bool vsTeam = BoardData.instance.Type == Config.GameType.VS_TEAM;
            OnBase1Reached(currentTurn, playerLevelObj.myPlayer.teamId, vsTeam);
            completeTask = false;
            return;
        }

        switch (type)
        {
            case Config.TileType.COLLECT_SPACE:
                OnCollectAmountFromBank(currentTurn, collectAmount);
                completeTask = false;
                break;          
            case Config.TileType.JAIL_ZONE_SPACE:            
                // Only a BASERUNNER is sent to jail; any other level is reported as exempt, and in
                // both cases this tile raises no completion of its own.
                if (playerLevelObj.myPlayer.level == Config.Level.BASERUNNER)
                {
                    OnSendPlayerToJail(currentTurn);
                    completeTask = false;
                }
                else
                {
                    OnPlayerExemptedToJail(currentTurn);
                    completeTask = false;
                }
                break;
            // BASE and SIMPLE_SPACE tiles run the attack check, which ends in OnKillComplete when
            // no attack happens.
            case Config.TileType.BASE:
                HitEnemy(playerLevelObj);
                completeTask = false;
                break;
            case Config.TileType.SIMPLE_SPACE:             
                HitEnemy(playerLevelObj);
                completeTask = false;
                break; 
            case Config.TileType.TRAVEL_ZONE_SPACE:
                break;
        }

        if (completeTask)
        {
            CheckExpressionAndCompleteTask(playerLevelObj);
        }
    }

    /// <summary>
    /// True when two or more pieces share the tile and PlayerNotInTeam finds an enemy; in VS_PLAYER
    /// games any second piece counts.
    /// </summary>
    public bool HasEnemy(PlayerObj playerObj)
    {
        if (MultiplePlayerExists && PlayerNotInTeam(playerObj))
        {
           return true;
        }
        return false;
    }

    /// <summary>
    /// Completes the 1.5 s wait started by Base12Reached: it re-adds the player's current level
    /// object to this tile, then finishes with the skull-laugh flag set, so ExpressionComplete
    /// plays a laugh instead of raising OnTileTaskCompleted.
    /// </summary>
    void TransformKillerComplete(System.Object obj)
    {
        Config.PlayerTileTaskDetail detObj = obj as Config.PlayerTileTaskDetail;
        PlayerObj playerObj = detObj.playerObj;

        AddPlayerToTile(gameObject, playerObj.myPlayer.PlayerLevelObject.obj);
        CheckExpressionAndCompleteTask(playerObj, true);
    }

    /// <summary>
    /// With an active avatar the piece shows Happy and the finish waits 2 s on a coroutine worker
    /// that carries playSkullLaugh as its data; without one it finishes at once.
    /// </summary>
    public void CheckExpressionAndCompleteTask(PlayerObj playerObj, bool playSkullLaugh = false)
    {          
        LorvoNex.Player myPlayer = playerObj.myPlayer;
        if (myPlayer.IsAvtarActive())
        {
            myPlayer.PlayExpression(Config.Expression.Happy);
            CoroutineWorker cw = Utils.CreateCoroutineWorker();
            cw.objData = playSkullLaugh;
            cw.OnCoroutineCompleted += ExpressionComplete;
            cw.StartWaitCoroutine(2f);
        }
        else
        {
            ExpressionComplete(playSkullLaugh);
        }
    }

    /// <summary>
    /// obj is the skull-laugh flag boxed as a bool, and bool.Parse reads the True or False text
    /// that ToString gives. The camera is reset in both cases; OnTileTaskCompleted is raised only
    /// when obj is null or false.
    /// </summary>
    void ExpressionComplete(System.Object obj)
    {
        ResetCamera();        
        if (obj != null && bool.Parse(obj.ToString()))
        {
            OnPlayRandomSkullLaugh();
        }
        else
        {
            OnTileTaskCompleted();
        }
    }

    void ResetCamera()
    {
        OnResetCamera();
    }

    /// <summary>
    /// Passing the attacker's turn and the starting tile index makes HitEnemy attack at once, with
    /// no 1 s wait or expressions, and report back through OnAttackCompleted when done.
    /// </summary>
    void CheckHitEnemyFromPrevBase(GameObject tileObj, PlayerObj playerLevelObj, int attackingPlayerTurn, int attackStartedTileIndex)
    {
        if (gameObject !=tileObj) return;

        HitEnemy(playerLevelObj, attackingPlayerTurn, attackStartedTileIndex);
    }

    /// <summary>
    /// currentTurn is not read; HitEnemy runs with its default turn of -1, as for an attack that
    /// begins here.
    /// </summary>
    void CheckHitEnemyForCollectTile(GameObject tileObj, PlayerObj playerLevelObj, int currentTurn)
    {  
        if (gameObject != tileObj) return;

        HitEnemy(playerLevelObj);
    }

    /// <summary>
    /// A turn of -1 marks an attack that begins on this tile; any other value marks one continued
    /// from the tile given by attackStartedTileIndex.
    /// </summary>
    void HitEnemy(PlayerObj playerObj, int attackingPlayerTurn = -1, int attackStartedTileIndex = -1)
    {       
        if (MultiplePlayerExists)
        {
            if (PlayerNotInTeam(playerObj))
            {
                if (attackingPlayerTurn == -1)
                {
                    WaitAndCheckForAttack(playerObj);
                }
                else
                {
                    oponentPlayers = new List<PlayerObj>();
                    // Opponents are every piece except the last one listed, which assumes the
                    // attacker was added last; a team-mate beside an enemy is not one.
                    for (int i = 0; i < playerObjLst.Count - 1; i++)
                    {
                        if (IsOpponent(playerObj, playerObjLst[i]))
                            oponentPlayers.Add(playerObjLst[i]);
                    }
                    PerformAttack(playerObj, attackingPlayerTurn, attackStartedTileIndex);                
                }
            }
            else
            {
                // All pieces here are team-mates: the local user or AI turn is asked whether to
                // attack, and the answer arrives through AttackTeamPlayer; otherwise this tile
                // waits for that answer.
                if (BoardData.instance.IsMyUserOrAITurn)
                {
                    OnAttackTeamPlayer(locatorIndexes[0], playerObj.myPlayer.myTurnId, BoardData.instance.IsAutoPlay);
                }
            }
        }
        else
        {
            int currentTurn = BoardData.instance.CurrentPlayerTurn;

            //Only current turn is playing
            if (playerObj.myPlayer.myTurnId != currentTurn)
            {
                return;
            }
            // With one piece there is nothing to attack, so the kill step runs with attackOccurred
            // false and leads on to the base or expression checks.
            OnKillComplete(playerObj);
        }    
    }

    bool PlayerNotInTeam(PlayerObj obj)
    {
        // In VS_PLAYER games every other piece counts as an enemy.
        if (GameModel.instance.gameType == Config.GameType.VS_PLAYER) return true;
        // Returns false when the piece is alone or every other piece shares its teamId.
        int myTeam = obj.myPlayer.teamId;
        for (int i = 0; i < playerObjLst.Count; i++)
        {
            if ((playerObjLst[i] != obj) && playerObjLst[i].myPlayer.teamId != myTeam)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Where an enemy stands on the tile, only enemies are attacked; the team-mate attack (no enemy
    /// here) takes every other piece.
    /// </summary>
    bool IsOpponent(PlayerObj attacker, PlayerObj other)
    {
        return !PlayerNotInTeam(attacker) || GameModel.instance.gameType == Config.GameType.VS_PLAYER || other.myPlayer.teamId != attacker.myPlayer.teamId;
    }

    /// <summary>
    /// Delays the attack by 1 s, handing the attacker to CreateAttackSequence as the worker's data.
    /// </summary>
    void WaitAndCheckForAttack(PlayerObj playerObj)
    {
        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.OnCoroutineCompleted += CreateAttackSequence;
        cw.objData = playerObj;
        cw.StartWaitCoroutine(1f);
    }

    /// <summary>
    /// The sequence shows the attacker's Anger and then each opponent's Sad expression, 2 s each
    /// for pieces with an active avatar, and calls PerformAttack last. With an attacker and two
    /// opponents all showing avatars, PerformAttack runs after 6 s; with no active avatar only the
    /// final callback is queued.
    /// </summary>
    void CreateAttackSequence(object data)
    {
        PlayerObj playerObj = data as PlayerObj;
        oponentPlayers = new List<PlayerObj>();
        for (int i = 0; i < playerObjLst.Count - 1; i++)
        {
            if (IsOpponent(playerObj, playerObjLst[i]))
                oponentPlayers.Add(playerObjLst[i]);
        }

        attackExpressionsTween = DOTween.Sequence();
        AddExpressionToSequence(playerObj, Config.Expression.Anger);
        for (int i = 0; i < oponentPlayers.Count; i++)
        {
            AddExpressionToSequence(oponentPlayers[i], Config.Expression.Sad);    
        }
        attackExpressionsTween.AppendCallback(() =>
        {
            PerformAttack(playerObj);
        });
        attackExpressionsTween.Play();
    }

    /// <summary>
    /// Resets the per-attack state before the first opponent is processed; oponentPlayers must
    /// already be built, as both the removal and the audio chain read it.
    /// </summary>
    void PerformAttack(PlayerObj attackingObj, int attackingPlayerTurn = -1, int attackStartedTileIndex = -1)
    {
        attackedPlayerLevel = Config.Level.BASERUNNER;
        playersAckLeftForAttack = new List<int>();  

        if (attackingObj.myPlayer.myTurnId == BoardData.instance.CurrentPlayerTurn)
        {           
           // The attacker and the attacked pieces leave the mover's tile; a team-mate stays on it.
           playerObjLst.RemoveAll(x => x == attackingObj || oponentPlayers.Contains(x));
        }

        atcCount = 0;
        CheckAndPlayAtackAudio(attackingObj, attackingPlayerTurn, attackStartedTileIndex);
    }

    /// <summary>
    /// One step of a loop driven by callbacks: it picks audio for the current opponent by the two
    /// levels, and the audio's callback attacks that opponent, increments atcCount and calls back
    /// here. Once atcCount reaches the opponent count, which happens at once when there are none,
    /// the attack is settled.
    /// </summary>
    void CheckAndPlayAtackAudio(PlayerObj attackingObj,int attackingPlayerTurn, int attackStartedTileIndex)
    {   
        if (atcCount >= oponentPlayers.Count)
        {
            MoveAttackedOrAtackCompleted(attackingObj, attackingPlayerTurn, attackStartedTileIndex);
            return;
        }

        Config.Level attackingLvl = attackingObj.myPlayer.level;
     
        Config.Level enemyLvl = oponentPlayers[atcCount].myPlayer.level;
        Debug.Log(attackingLvl);
        Debug.Log(enemyLvl);

        // The base 12 case has to be tested before the general BASERUNNER-against-KILLER case,
        // which would otherwise catch it.
        if (baseNumber == 12 && attackingLvl == Config.Level.BASERUNNER && enemyLvl == Config.Level.KILLER)
        {
            Debug.Log("Play Baserunner Atack Skuller on base 12 Audio");

            SkullAnimationController.instance.PlayBaserunnerAtackSkullerOnBase12Audio(()=>OnAudioFinished(attackingObj, attackingPlayerTurn, attackStartedTileIndex));
        }
        else if (attackingLvl == Config.Level.BASERUNNER && enemyLvl == Config.Level.KILLER)
        {
            Debug.Log("Play Baserunner Atack Skuller Audio");

            SkullAnimationController.instance.PlayBaserunnerAtackSkullerAudio(() => OnAudioFinished(attackingObj, attackingPlayerTurn, attackStartedTileIndex));
        }
        else if (attackingLvl == Config.Level.KILLER && enemyLvl == Config.Level.BASERUNNER)
        {
            Debug.Log("Play Skuller Attacke Baserunner Audio");

            SkullAnimationController.instance.PlaySkullerAttackeBaserunnerAudio(() => OnAudioFinished(attackingObj, attackingPlayerTurn, attackStartedTileIndex));
        }
        else
        {
            Debug.Log("Play Attacked Audio ");

            SkullAnimationController.instance.PlayAttackedAudio(() => OnAudioFinished(attackingObj, attackingPlayerTurn, attackStartedTileIndex));
        }
    }

    void OnAudioFinished(PlayerObj attackingObj, int attackingPlayerTurn, int attackStartedTileIndex)
    {
        AtackOneByOne(attackingObj, attackingPlayerTurn, attackStartedTileIndex);
    }

    void AtackOneByOne(PlayerObj attackingObj, int attackingPlayerTurn, int attackStartedTileIndex)
    {
        // OnAttack returns whether the opponent settled the attack at once; on false its turn id
        // stays pending. Any KILLER among the attacked raises attackedPlayerLevel for the move
        // that follows.
        if (oponentPlayers[atcCount].myPlayer.level == Config.Level.KILLER)
        {
            attackedPlayerLevel = Config.Level.KILLER;
        }
        bool attackCompleted = oponentPlayers[atcCount].myPlayer.OnAttack(attackingObj.myPlayer.myTurnId, attackingObj.myPlayer.level, locatorIndexes[0]);
        AddRemoveAttackAckPlayers(attackCompleted, oponentPlayers[atcCount].myPlayer.myTurnId);
        NextAtack(attackingObj, attackingPlayerTurn, attackStartedTileIndex);
    }
    
    void NextAtack(PlayerObj attackingObj, int attackingPlayerTurn, int attackStartedTileIndex)
    {
        atcCount++;
        CheckAndPlayAtackAudio(attackingObj, attackingPlayerTurn, attackStartedTileIndex);
    }

    /// <summary>
    /// With nothing pending, a current-turn attacker is moved, while the attacker of a chained
    /// attack reports through OnAttackCompleted to the tile where it started. With acknowledgements
    /// pending, the loop stops here and resumes in AfterAttackCompleted as each one arrives.
    /// </summary>
    void MoveAttackedOrAtackCompleted(PlayerObj attackingObj, int attackingPlayerTurn, int attackStartedTileIndex)
    {
        if (playersAckLeftForAttack.Count == 0)
        {
            if (attackingObj.myPlayer.myTurnId == BoardData.instance.CurrentPlayerTurn)
            {
                MoveAttackingPlayer(attackingObj);
            }
            else
            {
                OnAttackCompleted(attackingObj.myPlayer.myTurnId, attackingPlayerTurn, attackStartedTileIndex);
            }
        }
        else
        {
            Utils.SendMsgToAllPlayer("Waiting for other players to pay attack fee...");
            return;
        }
    }

    /// <summary>
    /// List.Remove drops only the first match and does nothing when the id is absent.
    /// </summary>
    void AddRemoveAttackAckPlayers(bool attackCompleted, int playerTurnId)
    {
        if (!attackCompleted)
        {
            playersAckLeftForAttack.Add(playerTurnId);
        }
        else
        {
            playersAckLeftForAttack.Remove(playerTurnId);
        }
    }

    /// <summary>
    /// The mover is told the highest level it hit; when it reports the attack complete the tile
    /// finishes, otherwise this tile takes no further step here.
    /// </summary>
    void MoveAttackingPlayer(PlayerObj playerObj)
    {
        bool attackCompleted = playerObj.myPlayer.MoveAttackingPlayer(attackedPlayerLevel);
        if (attackCompleted)
        {
            PerformTasksAfterAttackCompleted(playerObj);
        }
    }

    /// <summary>
    /// Reached from both Player and this class for every tile; only the tile whose first locator
    /// index matches acts. When the last pending id is removed, the attacker is looked up by turn
    /// id and moved.
    /// </summary>
    void AfterAttackCompleted(int attackedPlayerTurnId, int attackingPlayerTurnId, int tileIndex)
    {
        if (locatorIndexes.Count == 0) return;
        if (locatorIndexes[0] != tileIndex) return;

        playersAckLeftForAttack.Remove(attackedPlayerTurnId);
        if (playersAckLeftForAttack.Count == 0)
        {
            LorvoNex.Player player = BoardData.instance.players.Find(x => x.myTurnId == attackingPlayerTurnId);
            MoveAttackingPlayer(player.PlayerLevelObject.obj.GetComponent<PlayerObj>());
        }
    }

    void PerformTasksAfterAttackCompleted(PlayerObj playerObj)
    {
        ResetCamera();
        OnKillComplete(playerObj, true);
    }

    /// <summary>
    /// Base 12 goes to Base12Reached; other bases offer a purchase only when no attack happened;
    /// other tiles without an attack finish through the expression step. Whatever is left ends in
    /// ExpressionComplete(attackOccurred), so after an attack, for example a BASERUNNER hitting on
    /// a SIMPLE_SPACE, a skull laugh plays instead of OnTileTaskCompleted.
    /// </summary>
    void OnKillComplete(System.Object obj, bool attackOccurred = false)
    {
        PlayerObj playerObj = obj as PlayerObj;

        bool completeTask = true;
        if (type == Config.TileType.BASE)
        {
            if (IsBase12)
            {
                completeTask = Base12Reached(playerObj, BoardData.instance.CurrentPlayerTurn);
            }
            else
            {
                if (!attackOccurred)
                {
                    completeTask = ChkForBaseBuy(playerObj, BoardData.instance.CurrentPlayerTurn);                  
                }
            }
        }
        else
        {
            if (!attackOccurred)
            {
                completeTask = false;
                CheckExpressionAndCompleteTask(playerObj);
            }
        }

        if (completeTask)
        {
            ExpressionComplete(attackOccurred);
        }
        // The attack expression sequence is killed on every exit, whether or not an attack ran.
        attackExpressionsTween.Kill();
    }

    bool ChkForBaseBuy(PlayerObj playerObj, int currentTurn)
    {
        bool completeTask = true;
        // A BASERUNNER may buy bases 7 to 11 and a KILLER bases 2 to 5, so bases 1, 6 and 12 are
        // never offered. A BASERUNNER on base 8 with at least basePrice melsavoBucks on its own
        // turn gets the popup, while on base 6 both checks fail and the task completes.
        bool base6to12buy = baseNumber > 6 && baseNumber < 12 && playerObj.myPlayer.level == Config.Level.BASERUNNER;
        bool base1to6buy = baseNumber > 1 && baseNumber < 6 && playerObj.myPlayer.level == Config.Level.KILLER;

        //Check conditions for base buy
        if ((base6to12buy || base1to6buy) 
            && playerObj.myPlayer.melsavoBucks >= Config.Statics.basePrice 
            && playerObj.myPlayer.myTurnId == currentTurn)
        {            
            // Only the local user or AI turn shows the popup, yet the task stays open wherever the
            // conditions hold; CancelBaseBuy is the path in this class that closes it.
            if (BoardData.instance.IsMyUserOrAITurn)
            {
                OnShowBuyBasePopup(locatorIndexes[0], playerObj.myPlayer.myTurnId, BoardData.instance.IsAutoPlay);
            }
            completeTask = false;
        }
        return completeTask;
    }

    bool Base12Reached(PlayerObj playerLevelObj, int currentTurn)
    {
        bool completeTask = true;
        // Only a BASERUNNER raises the base 12 event and starts the 1.5 s wait that leads to
        // TransformKillerComplete; any other level returns true, so the caller finishes the task.
        if (playerLevelObj.myPlayer.level == Config.Level.BASERUNNER)
        {
            completeTask = false;
            OnBase12Reached(currentTurn, false);
            CoroutineWorker cw = Utils.CreateCoroutineWorker();
            Config.PlayerTileTaskDetail objData = new Config.PlayerTileTaskDetail();
            objData.currentTurn = currentTurn;
            objData.playerObj = playerLevelObj;
            cw.objData = objData;
            cw.OnCoroutineCompleted += TransformKillerComplete;
            cw.StartWaitCoroutine(1.5f);            
        }
        return completeTask;
    }

    bool AddExpressionToSequence(PlayerObj playerObj, Config.Expression expression)
    {
        LorvoNex.Player myPlayer = playerObj.myPlayer;
        if (myPlayer.IsAvtarActive())
        {
            attackExpressionsTween.AppendCallback(() =>
            {
                playerObj.myPlayer.PlayExpression(expression);                             
            });
            float val = 1f;
            // This tween from 1 to 100 on a local value changes nothing visible; it holds the
            // sequence for 2 s after the expression starts. A piece without an active avatar adds
            // nothing and returns false.
            attackExpressionsTween.Append(DOTween.To(() => val, x => val = x, 100, 2f));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Answer to OnAttackTeamPlayer for the tile at tileIndex: true runs the usual delayed attack,
    /// where IsOpponent makes every piece but the last an opponent, and false ends as if no attack
    /// happened.
    /// </summary>
    void AttackTeamPlayer(PlayerObj playerObj,int tileIndex, bool attack)
    {
        if (locatorIndexes.Count == 0) return;

        if (locatorIndexes[0] == tileIndex)
        {
            if (attack)
            {
                WaitAndCheckForAttack(playerObj);
            }
            else
            {
                OnKillComplete(playerObj);
            }           
        }
    }

    /// <summary>
    /// Reports the purchase at the base price and announces it to all players; it raises no
    /// OnTileTaskCompleted itself.
    /// </summary>
    void BuyBase(PlayerObj playerObj, int tileIndex, int playerTurnId)
    {
        if (locatorIndexes.Count == 0) return;

        if (locatorIndexes[0] == tileIndex)
        {
            OnPurchaseBaseCompleted(playerTurnId, Config.Statics.basePrice);
            Utils.SendMsgToAllPlayer("Base " + this.baseNumber + " Purchased");
        }
    }

    /// <summary>
    /// A cancelled purchase ends the tile task on the matching tile.
    /// </summary>
    void CancelBaseBuy(int tileIndex)
    {
        if (locatorIndexes.Count == 0) return;

        if (tileIndex == locatorIndexes[0])
        {
            OnTileTaskCompleted();
        }
    }
}
