/*
 * Builds the "Play" scene's board side in code, and Build fixes the order everything depends on.
 * BuildUI runs first because it fills the static UI fields (debugText, winScreen, skullWidgets,
 * diceSelectionButtons, doNotInteractPanel) that the board, skull, players and dice read.
 * BuildBoard then sets boardData and lays out the tiles, and BuildPlayers reads their first and
 * last positions from them. Both partial files share these statics, and prefabs must be set before
 * anything is placed under it.
 */
using System;
using System.Collections.Generic;
using Config;
using LorvoNex;
using Photon.Pun;
using UnityEngine;
using static SceneKit;
using Player = LorvoNex.Player;

// The scene "Play", built in code in its plainest working form: the board and its tiles (BoardLayout),
// the four players with their pieces, the dice, the decks, the cameras with their animator states, the
// skull narrator with its voice clips, the particles ("Board"), and the in-game UI ("PlayCanvas",
// PlaySceneUI.cs). Objects the code instantiates are kept inactive under "PlayPrefabs". The persistent
// controllers (GameController, PhotonRPCController, Utils, SoundController...) live in "Main".
public static partial class PlayScene
{
    /// <summary>
    /// Die 1 gets view id 11 and die 2 gets 12 (DiceViewId + id - 1). The values are fixed
    /// constants, so every client building this scene gives the two dice the same ids.
    /// </summary>
    const int DiceViewId = 11;
    /// <summary>
    /// Seconds for the camera's board-entry clip, and for each zoom clip and its "_REVERSE" clip.
    /// </summary>
    const float CameraInLength = 3f, ZoomLength = 1f;

    /// <summary>
    /// Parent of the templates the code copies later: the "ConvertToKiller" particle, the avatar
    /// faces and the flying coin.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// Created in BuildBoard; BuildCameras and BuildPlayers write into it afterwards, so they must
    /// run after it.
    /// </summary>
    static BoardData boardData;

    public static void Build()
    {
        // Set before BuildUI because BucksPanel already places the coin template under prefabs.
        prefabs = Root("PlayPrefabs").transform;
        GameObject board = Root("Board");
        GameObject ui = Root("PlayCanvas");

        // Must run first: it assigns the static UI fields handed out below. Moving it later would
        // pass null to BoardController, BoardView, the skull and DiceController.
        BuildUI(ui.transform);
        BuildBoard(board.transform);
        BuildPlayers(board.transform);
        BuildDice(board.transform);

        // Board and canvas are switched on only after every build step has wired them.
        board.SetActive(true);
        ui.SetActive(true);
    }

    #region Board

    static void BuildBoard(Transform root)
    {
        GameObject go = root.gameObject;
        // Kept in the static field so the later steps and BuildPlayers can fill its lists.
        boardData = go.AddComponent<BoardData>();
        // debugText comes from BuildUI.
        go.AddComponent<BoardController>().debugText = debugText;
        go.AddComponent<BoardManager>();
        go.AddComponent<JailController>();
        go.AddComponent<PlayerTurnTimer>();
        go.AddComponent<FirstTurnController>();
        go.AddComponent<Bank>();
        go.AddComponent<AttackController>();
        go.AddComponent<RotateController>();
        BoardView view = go.AddComponent<BoardView>();
        view.boardObj = SceneKit.Node("BoardModel", root);
        // These screens and their message texts were created by BuildUI.
        view.winScreen = winScreen;
        view.loseScreen = loseScreen;
        view.winMsg = winMsg;
        view.lossMsg = lossMsg;
        view.boardTouchControl = go.AddComponent<Lean.Touch.LeanFingerSwipe>();

        Transform tiles = SceneKit.Node("Tiles", root).transform;
        // Tiles are added in layout order, so child 0 is the start tile and the last child is the
        // one BuildPlayers treats as base 12.
        foreach (BoardLayout.TileSpec spec in BoardLayout.Tiles())
        {
            BoardTile tile = Tile(spec.name, tiles, spec.type, spec.position);
            tile.baseNumber = spec.baseNumber;
            tile.collectAmount = spec.collectAmount;
            tile.turnAngle = spec.turnAngle;
            tile.isReverseTile = spec.isReverseTile;
        }
        // The start tile's position anchors the jail zone, the player camera and the "Appear"
        // particle.
        Vector3 start = tiles.GetChild(0).position;
        boardData.tilesParent = tiles.gameObject;
        boardData.totalTiles = BoardLayout.TotalTiles;
        boardData.base12Tile = BoardLayout.Base12Position;
        boardData.baseTilesIndex = BoardLayout.BasePositions;
        boardData.baseTiles = new List<GameObject>();
        // Starts empty; BuildPlayers adds one Player per colour.
        boardData.players = new List<Player>();
        // The jail zone sits under root rather than "Tiles", so it does not count as the last
        // tile. It lies four tile spacings along negative x from the start tile.
        boardData.jailZone = Tile("JailZone", root, TileType.JAIL_ZONE, start + new Vector3(-4 * BoardLayout.TileSpacing, 0, 0)).gameObject;
        boardData.skullPillarsForBaseBuy = new List<GameObject>();
        // One hidden skull pillar per colour, in the order GetColorsList returns.
        foreach (PlayerColor color in Statics.GetColorsList())
            boardData.skullPillarsForBaseBuy.Add(Hidden(SceneKit.Node("SkullPillar_" + color, root)));
        boardData.silverTexture = DeckFaces("Silver");
        boardData.goldTexture = DeckFaces("Gold");

        // A single "Decks" node carries both ShuffleCards and DeckManager.
        ShuffleCards decks = SceneKit.Node("Decks", root, typeof(ShuffleCards), typeof(DeckManager)).GetComponent<ShuffleCards>();
        SceneKit.Node("SilverDeck", decks.transform).transform.position = new Vector3(-1, 0.2f, 0);
        SceneKit.Node("GoldDeck", decks.transform).transform.position = new Vector3(1, 0.2f, 0);
        // The two cards are created hidden.
        decks.silverCard = Hidden(SceneKit.Node("SilverCard", decks.transform));
        decks.goldCard = Hidden(SceneKit.Node("GoldCard", decks.transform));

        BuildCameras(root, start);
        BuildSkull(root);
        // Needs the jail zone's position, so it must come after the jail zone is created.
        BuildParticles(root, start, boardData.jailZone.transform.position);
        SceneKit.Node("AvtarModel", root, typeof(AvtarModel)).GetComponent<AvtarModel>().avtarFace = Faces();
    }

    /// <summary>
    /// Creates a BoardTile node at a world position with its type set. locatorIndexes starts as an
    /// empty list rather than null.
    /// </summary>
    static BoardTile Tile(string name, Transform parent, TileType type, Vector3 position)
    {
        BoardTile tile = SceneKit.Node(name, parent, typeof(BoardTile)).GetComponent<BoardTile>();
        tile.transform.position = position;
        tile.type = type;
        tile.locatorIndexes = new List<int>();
        return tile;
    }

    /// <summary>
    /// Builds one placeholder 4x4 texture per CardType value, named deck + "_" + card (for example
    /// "Silver_" followed by the card name), and pairs each with its card type.
    /// </summary>
    static List<DeckTextures> DeckFaces(string deck)
    {
        var faces = new List<DeckTextures>();
        foreach (CardType card in Enum.GetValues(typeof(CardType)))
        {
            Texture2D texture = new Texture2D(4, 4);
            texture.name = deck + "_" + card;
            faces.Add(new DeckTextures { cardType = card, texture = texture });
        }
        return faces;
    }

    // The camera's clips: the board entry plays when the scene opens; each zoom (animationId) has a
    // clip ending in AnimationCompleted and a "_REVERSE" clip ending in ReverseAnimationCompleted.
    static void BuildCameras(Transform root, Vector3 start)
    {
        // The main camera carries the Animator whose states are added below, plus ZoomCamera.
        GameObject main = SceneKit.Node("Main Camera", root, typeof(Camera), typeof(Animator), typeof(ZoomCamera));
        main.transform.position = new Vector3(0, 4, -3);
        Animator animator = main.GetComponent<Animator>();
        animator.AddState(CameraAnimations.CAMERA_IN.ToString(), CameraInLength, "BoardEntryAnimationCompleted");
        // Only these four zooms get a forward and a reverse state, each ZoomLength seconds long.
        foreach (CameraAnimations zoom in new[] { CameraAnimations.FOCUS_BULLPIN1, CameraAnimations.FOCUS_BULLPIN2, CameraAnimations.FOCUS_DICE, CameraAnimations.FOCUS_JAIL_ZONE })
        {
            animator.AddState(zoom.ToString(), ZoomLength, "AnimationCompleted");
            animator.AddState(zoom + "_REVERSE", ZoomLength, "ReverseAnimationCompleted");
        }

        // The player camera starts disabled, half a unit above and behind the start tile, and is
        // reached through boardData.playerCamera.
        GameObject player = SceneKit.Node("PlayerCamera", root, typeof(Camera), typeof(PlayerCameraController));
        player.transform.position = start + new Vector3(0, 0.5f, -0.5f);
        Camera playerCamera = player.GetComponent<Camera>();
        playerCamera.enabled = false;
        boardData.playerCamera = playerCamera;
    }

    // The skull narrator: idle, talk and laugh states, and its voice clips (skullAudio in SkullAudio order,
    // turnAudio and jailPlayerColorAudio by turn - 1).
    static void BuildSkull(Transform root)
    {
        // The skull node carries the Animator for the three states and the controller that holds
        // the clips.
        GameObject go = SceneKit.Node("Skull", root, typeof(Animator), typeof(SkullAnimationController));
        Animator animator = go.GetComponent<Animator>();
        animator.AddState("skullIdle", 1f);
        animator.AddState("Talk", 1f);
        animator.AddState("laugh", 1f);
        SkullAnimationController skull = go.GetComponent<SkullAnimationController>();
        // The skull has two separate voice sources, "Voice" and "Voice2", both found as children
        // of the skull.
        skull.audioSource = SceneKit.Child<AudioSource>("Voice", go.transform);
        skull.audioSource2 = SceneKit.Child<AudioSource>("Voice2", go.transform);
        skull.doNotInteractPanel = doNotInteractPanel;

        // Lengths in seconds for the listed voices; any other SkullAudio gets a 2-second clip.
        var lengths = new Dictionary<SkullAudio, float>
        {
            { SkullAudio.GoodLuck, 6f }, { SkullAudio.Laugh, 5f }, { SkullAudio.BASERUNNER_ATACK_SKULLER_ON_BASE12, 2.5f },
            { SkullAudio.ROLL_DICE_AUDIO, 1.5f }, { SkullAudio.DRAW_D_CARD, 1.5f }, { SkullAudio.MAKE_CHOICE_AUDIO, 1.5f },
            { SkullAudio.ROLL_DICE_AUDIO12, 1.5f }
        };
        Array voices = Enum.GetValues(typeof(SkullAudio));
        // The array is indexed by (int)voice, which works only while SkullAudio values run from 0
        // to Length - 1 without gaps. For example, Laugh gets a clip named "Laugh" that is 5
        // seconds long.
        skull.skullAudio = new AudioClip[voices.Length];
        foreach (SkullAudio voice in voices)
            skull.skullAudio[(int)voice] = AudioClip.Create(voice.ToString(), lengths.TryGetValue(voice, out float l) ? l : 2f);
        PlayerColor[] colors = Statics.GetColorsList();
        // Both arrays have one slot per colour and are indexed by colour value - 1, so colour
        // values must start at 1. A colour with value 1 lands in slot 0.
        skull.turnAudio = new AudioClip[colors.Length];
        skull.jailPlayerColorAudio = new AudioClip[colors.Length];
        foreach (PlayerColor color in colors)
        {
            skull.turnAudio[(int)color - 1] = AudioClip.Create("Turn" + color, 1.5f);
            skull.jailPlayerColorAudio[(int)color - 1] = AudioClip.Create("Jail" + color, 2f);
        }
    }

    // Particles by key: "Appear" (start tile) and "Jail" are shown in place and hide themselves;
    // "ConvertToKiller" is copied under the piece and removes itself when it has played.
    static void BuildParticles(Transform root, Vector3 start, Vector3 jail)
    {
        // The particle list is looked up by each entry's key.
        ParticleController particles = SceneKit.Node("Particles", root, typeof(ParticleController)).GetComponent<ParticleController>();
        particles.particleFX = new List<ParticleFx>
        {
            Particle("Appear", particles.transform, start, 1.5f, false),
            Particle("Jail", particles.transform, jail, 2f, false),
            Particle("ConvertToKiller", prefabs, Vector3.zero, 1.5f, true)
        };
    }

    /// <summary>
    /// Creates a particle at a position with the given duration. A removable one gets
    /// WFX_AutoDestructShuriken and stays active under its parent, ready to be copied. Any other
    /// gets AutoHideParticle with hideTime equal to its duration and starts inactive.
    /// </summary>
    static ParticleFx Particle(string key, Transform parent, Vector3 position, float duration, bool removeWhenDone)
    {
        GameObject go = SceneKit.Node(key, parent, typeof(ParticleSystem));
        go.transform.position = position;
        go.GetComponent<ParticleSystem>().duration = duration;
        if (removeWhenDone)
            go.AddComponent<WFX_AutoDestructShuriken>();
        else
        {
            go.AddComponent<AutoHideParticle>().hideTime = duration;
            go.SetActive(false);
        }
        return new ParticleFx { key = key, particleObj = go };
    }

    // One face per avatar of the character selection, copied onto the piece of a player who uses one;
    // its blend shapes follow the Expression order.
    static List<GameObject> Faces()
    {
        var faces = new List<GameObject>();
        // Six faces, named "Face_0" to "Face_5", all placed under prefabs.
        for (int i = 0; i < 6; i++)
        {
            GameObject face = SceneKit.Node("Face_" + i, prefabs, typeof(SkinnedMeshRenderer), typeof(AvtarExpression));
            AvtarExpression expression = face.GetComponent<AvtarExpression>();
            expression.skinnedMeshRenderer = face.GetComponent<SkinnedMeshRenderer>();
            expression.expressions = new List<BlendShapeData>();
            // One BlendShapeData per Expression value, in enum order, with only the expression
            // field set.
            foreach (Expression e in Enum.GetValues(typeof(Expression)))
                expression.expressions.Add(new BlendShapeData { expression = e });
            faces.Add(face);
        }
        return faces;
    }

    #endregion

    #region Players

    // One Player per colour (turn id = colour, teams RED+ORANGE and GREEN+BLUE) under the PlayerController,
    // with its BASERUNNER and KILLER pieces (child 0: the camera point, child 1: where a face goes), its
    // avatar piece and its skull widget.
    static void BuildPlayers(Transform root)
    {
        // Players are children of the node holding PlayerController.
        Transform players = SceneKit.Node("Players", root, typeof(PlayerController)).transform;
        // The first and last children of "Tiles" come from BuildBoard's layout order, so
        // BuildBoard must have run first.
        Vector3 start = boardData.tilesParent.transform.GetChild(0).position;
        Vector3 base12 = boardData.tilesParent.transform.GetChild(boardData.tilesParent.transform.childCount - 1).position;
        foreach (PlayerColor color in Statics.GetColorsList())
        {
            GameObject go = SceneKit.Node("Player_" + color, players, typeof(Player), typeof(PlayerMoveHelper), typeof(AIMoveHelper));
            Player player = go.GetComponent<Player>();
            player.playerColor = color;
            player.myTurnId = (int)color;
            // RED and ORANGE get team 1; every other colour gets team 2.
            player.teamId = color == PlayerColor.RED || color == PlayerColor.ORANGE ? 1 : 2;
            player.username = color.ToString();
            // The BASERUNNER piece starts on the start tile and the KILLER piece on the last tile.
            player.playerObjects = new List<PlayerLevelObjects>
            {
                new PlayerLevelObjects { level = Level.BASERUNNER, obj = Piece("Baserunner", player, start) },
                new PlayerLevelObjects { level = Level.KILLER, obj = Piece("Killer", player, base12) }
            };
            // The avatar piece is built like the others but stays hidden, and it is not listed in
            // playerObjects.
            player.avtarPlayer = Hidden(Piece("Avatar", player, base12));
            player.keeperParticle = Hidden(SceneKit.Node("KeeperParticle", go.transform, typeof(ParticleSystem)));
            // The widget comes from SkullWidgets, which stores each colour at index colour - 1.
            player.turnSkullObj = skullWidgets[(int)color - 1];
            boardData.players.Add(player);
        }
    }

    /// <summary>
    /// Puts a PlayerObj piece under the player, linked back to it, and returns it hidden. Children
    /// are created in a fixed order: "CameraPoint" first (0.3 up and 0.4 back, local), then "Face".
    /// </summary>
    static GameObject Piece(string name, Player player, Vector3 position)
    {
        GameObject piece = SceneKit.Node(name, player.transform, typeof(PlayerObj));
        piece.transform.position = position;
        piece.GetComponent<PlayerObj>().myPlayer = player;
        SceneKit.Node("CameraPoint", piece.transform).transform.localPosition = new Vector3(0, 0.3f, -0.4f);
        SceneKit.Node("Face", piece.transform);
        return Hidden(piece);
    }

    #endregion

    #region Dice

    // Two dice, scene PhotonViews that the thrower takes over; DiceController sits on their parent so it
    // hears each die arrive. Dice lie on their board spots (index = die id - 1) and fall from above.
    static void BuildDice(Transform root)
    {
        // A single holder carries the model, the controller and both the online and offline roll
        // components.
        GameObject holder = SceneKit.Node("Dice", root, typeof(DiceModel), typeof(DiceController), typeof(SyncDice), typeof(OfflineRollDice));
        DiceModel model = holder.GetComponent<DiceModel>();
        model._startPosition = new List<Transform>();
        for (int id = 1; id <= 2; id++)
        {
            Transform spot = SceneKit.Node("DiceSpot" + id, holder.transform).transform;
            // Spot 1 sits at x = -0.15 and spot 2 at x = 0.15, both 0.25 up, so _startPosition[0]
            // belongs to die 1.
            spot.position = new Vector3(id == 1 ? -0.15f : 0.15f, 0.25f, 0);
            model._startPosition.Add(spot);
        }
        model._fallPosition = SceneKit.Node("DiceFall", holder.transform).transform;
        model._fallPosition.position = new Vector3(0, 1.5f, -0.5f);
        model.specialDiceMaterial = new Material("SpecialDice");
        model.diceFaces = new List<Sprite>();
        model.specialDiceFaces = new List<Sprite>();
        // Six blank sprites per list, so the face for value v sits at index v - 1.
        for (int value = 1; value <= 6; value++)
        {
            model.diceFaces.Add(Blank("Dice_" + value));
            model.specialDiceFaces.Add(Blank("SpecialDice_" + value));
        }
        // diceSelectionButtons was filled by DicePanels during BuildUI.
        holder.GetComponent<DiceController>().selectionButtons = diceSelectionButtons;

        for (int id = 1; id <= 2; id++)
        {
            GameObject dice = SceneKit.Node("Dice" + id, holder.transform, typeof(MeshRenderer), typeof(Rigidbody), typeof(PhotonView),
                typeof(AnySync.SyncBuffer), typeof(DiceSwipeControl), typeof(AnySync.Examples.DiceSyncOverPhoton));
            // Each die starts on its own spot, index id - 1.
            dice.transform.position = model._startPosition[id - 1].position;
            dice.GetComponent<MeshRenderer>().material = new Material("Dice");
            PhotonView view = dice.GetComponent<PhotonView>();
            view.OwnershipTransfer = OwnershipOption.Takeover;
            view.ViewID = DiceViewId + id - 1;
        }
    }

    #endregion

}
