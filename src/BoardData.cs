/*
 * Keeps one shared board that maps tile GameObjects to their 1-based board positions, tracks whose
 * turn it is and answers movement queries about bases. Awake fills tiles and then baseTiles, so
 * both are ready before any query runs. Each new turn goes to the first player in list order with
 * a larger myTurnId, wrapping to the first eligible player. While isFirstTurnBattle holds, only
 * first-turn battle competitors are eligible; otherwise it is active players. GetSyncData
 * snapshots board, game and player state as XML and publishes it to the Photon room.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using LorvoNex;
using System.Xml.Serialization;

public class BoardData : MonoBehaviour {
  public GameObject[] tiles;
  public List<GameObject> baseTiles;
  public GameObject jailZone;
  private int currentTurn = 1;
  public int[] baseTilesIndex;
  public GameObject tilesParent;
  public int totalTiles;
  public static BoardData instance;
  public bool isFirstTurnBattle;
  public int base12Tile;
  private int tileCount;
  private bool setBoardTilesFromInspector = false;
  [SerializeField] public List<Player> players;
  public bool isReroll = false;
  public Camera playerCamera;
  public Config.DeckData deckData;
  public string deckDataStr;
  public List<Config.DeckTextures> silverTexture;
  public List<Config.DeckTextures> goldTexture;
  public List<GameObject> skullPillarsForBaseBuy;
  public bool isDiceWithCardValue = false;
  /// <summary>
  /// Call counter for AllowFTBattle.
  /// </summary>
  private int functionsProcessed = 0;

  /// <summary>
  /// Cached team id; -1 means MyTeamId has not looked it up yet.
  /// </summary>
  private int myTeamId = -1;
  public bool IsMyUserTurn {
    get {
      if (Config.Statics.isTestMode)
        return true;
      // The local color's enum value doubles as its turn id. Test mode makes every turn the local
      // user's.
      return (int)MyPlayerColor == CurrentPlayerTurn;
    }
  }
  public bool IsCurrentPlayerDisconnected {
    get {
      // A turn held by no active player also counts as disconnected.
      var playerLeft = players.Find(x => x.myTurnId == CurrentPlayerTurn && x.isActive);
      if (playerLeft == null)
        return true;
      return playerLeft.isDisconnected;
    }
  }
  public bool IsMyUserOrAITurn {
    get {
      if (IsOfflineMode)
        return true;
      return IsMyUserTurn;
    }
  }

  public int CurrentPlayerTurn {
    get {
      return currentTurn;
    }
    set {
      currentTurn = value;
    }
  }

  public bool isTurnCompletedByAll {
    get {
      // True when no active competitor has a larger turn id. For example, with competitors 1, 2
      // and 4, turn 4 gives true and turn 2 gives false.
      var laterCompetitor = players.Find(x => x.isCompetingFTBattle && x.isActive && x.myTurnId > currentTurn);
      if (laterCompetitor == null) {
        return true;
      }
      return false;
    }
  }

  public bool isTeamPlay {
    get {
      return Type == Config.GameType.VS_TEAM;
    }
  }

  public Config.PlayerColor MyPlayerColor {
    get {
      return GameModel.instance.myPlayerColor;
    }
  }

  public bool IsGameOn {
    get {
      return GameModel.instance.isGameOn;
    }
  }

  public string ColorsInRoom {
    get {
      return PhotonModel.instance.ColorsSelectedInRoom();
    }
  }

  public Config.GameMode Mode {
    get {
      return GameModel.instance.mode;
    }
  }

  public Config.GameType Type {
    get {
      return GameModel.instance.gameType;
    }
  }

  public bool IsAutoPlay {
    get {
      // Computer-only games always auto-play. Games against the computer auto-play only when it is
      // not the local user's turn.
      if (Mode == Config.GameMode.COMPUTER_VS_COMPUTER)
        return true;
      if (Mode == Config.GameMode.PLAYER_VS_COMPUTER || Mode == Config.GameMode.VS_COMPUTER) {
        if (!IsMyUserTurn)
          return true;
      }
      return false;
    }
  }
  public bool IsOfflineMode {
    get {
      return GameModel.instance.IsOffline;
    }
  }
  void Awake() {
    // A second BoardData destroys itself and returns before building tiles, so the first
    // instance's arrays stay in use.
    if (instance != null && instance != this) {
      Destroy(gameObject);
      return;
    } else {
      instance = this;
    }
    tileCount = tilesParent.transform.childCount;
    if (setBoardTilesFromInspector)
      SetBoardTilesByInspector();
    else
      SetBoardTiles();
  }

  // Start is called before the first frame update
  void Start() {
    isFirstTurnBattle = true;
  }

  void Update() {

  }

  public void ShowPlayerMsg() {
    Utils.CreateStatusMessage(players.Find(x => x.myTurnId == CurrentPlayerTurn).username + " Turn...");
  }
  /// <summary>
  /// set all board tiles
  /// </summary>
  void SetBoardTiles() {
    tiles = new GameObject[totalTiles];
    foreach (Transform obj in tilesParent.transform) {
      // Every token after the first underscore-separated part is a 1-based position. For example,
      // "Tile_3_27" gives locatorIndexes [3, 27] and stores the object at tiles[2] and tiles[26].
      // A non-numeric token makes int.Parse throw.
      var tileIndexes = obj.name.Split("_".ToCharArray());
      var tileScript = obj.GetComponent<BoardTile>();
      if (tileScript == null) continue;
      tileScript.locatorIndexes = new List<int>();
      for (int i = 1; i < tileIndexes.Length; i++) {
        var tileIndex = int.Parse(tileIndexes[i]);
        tileScript.locatorIndexes.Add(tileIndex);
        tiles[tileIndex - 1] = obj.gameObject;
      }
    }
    InsertBaseBlocks();
  }
  /// <summary>
  /// to set board tile by inspector
  /// </summary>
  void SetBoardTilesByInspector() {

    // Same result as SetBoardTiles, but positions come from each BoardTile's stored list instead
    // of the name. Every child must carry a BoardTile.
    tiles = new GameObject[totalTiles];
    foreach (Transform obj in tilesParent.transform) {
      var tileScript = obj.GetComponent<BoardTile>();
      for (int i = 0; i < tileScript.locatorIndexes.Count; i++) {
        var tileIndex = tileScript.locatorIndexes[i];
        tiles[tileIndex - 1] = obj.gameObject;
      }
    }
    InsertBaseBlocks();
  }

  void InsertBaseBlocks() {
    // Every slot must be filled, as each entry is dereferenced. A base covering two positions is
    // added twice, so baseTiles ends up in position order.
    for (int i = 0; i < tiles.Length; i++) {
      if (tiles[i].gameObject.GetComponent<BoardTile>().type == Config.TileType.BASE) {
        baseTiles.Add(tiles[i]);
      }
    }
  }

  public void SetFirstPlayerTurn() {
    Player firstPlayer = null;
    if (isFirstTurnBattle) {
      // If no player qualifies, firstPlayer stays null and reading myTurnId throws.
      firstPlayer = players.Find(x => x.isCompetingFTBattle);
    } else {
      firstPlayer = players.Find(x => x.isActive);
    }
    currentTurn = firstPlayer.myTurnId;
  }

  public void SetNextPlayerTurn() {
    if (Config.Statics.isTestMode) {
      SetFirstPlayerTurn();
      return;
    }
    Player nextPlayer = null;
    if (isFirstTurnBattle) {
      // With active ids 1, 3 and 4, turn 1 passes to 3. From turn 4 nobody qualifies, so play
      // wraps through SetFirstPlayerTurn.
      nextPlayer = players.Find(x => x.isCompetingFTBattle && x.myTurnId > currentTurn);
    } else {
      nextPlayer = players.Find(x => x.isActive && x.myTurnId > currentTurn);
    }
    if (nextPlayer == null) {
      SetFirstPlayerTurn();
      return;
    }
    currentTurn = nextPlayer.myTurnId;
  }

  public bool IsFirstTurnOver {
    get {
      return isFirstTurnBattle && isTurnCompletedByAll;
    }
  }

  public List<Player> GetPlayersInFTBattle() {
    return players.FindAll(x => x.isCompetingFTBattle);
  }

  public int ActivePlayersCount() {
    return players.FindAll(x => x.isActive).Count;
  }

  public int MyTeamId() {
    // The lookup runs once, and the cached value is kept even if players change.
    if (myTeamId < 0) {
      var myplayer = players.Find(x => x.myTurnId == (int)MyPlayerColor);
      myTeamId = myplayer.teamId;
    }
    return myTeamId;
  }

  public bool SingleTeamPlayersLeft() {
    if (Type != Config.GameType.VS_TEAM)
      return false;
    // Only teams 1 and 2 are checked. The game is decided as soon as either has no active player.
    var team1Players = players.FindAll(x => x.teamId == 1 && x.isActive);
    var team2Players = players.FindAll(x => x.teamId == 2 && x.isActive);
    if (team1Players.Count == 0 || team2Players.Count == 0) {
      return true;
    }
    return false;
  }

  public string GetActivePlayersList() {
    var activePlayers = players.FindAll(x => x.isActive);
    string userIdList = "";
    foreach (var p in activePlayers) {
      userIdList += p.userId + ",";
    }
    // Active ids a and b give "a,b"; no active players give an empty string.
    userIdList = userIdList.TrimEnd(",".ToCharArray());
    return userIdList;
  }

  public bool AllowFTBattle() {
    // Returns true on every third call. Calls one and two give false, call three gives true and
    // resets, and the pattern repeats.
    functionsProcessed++;
    if (functionsProcessed < 3) {
      return false;
    }
    functionsProcessed = 0;
    return true;
  }

  /// <summary>
  /// to get distance to next base from current tile index
  /// </summary>
  /// <returns>distance to next base</returns>
  public int GetNextBase(int currentTileIndex, Config.Level level, int nxt = 1, bool fromCard = false) {
    int basePosition = 0;
    int count = 0;
    // Starts from the second base entry and reads the second locator for entries past the twelfth.
    // It counts bases beyond position currentTileIndex + 1 until the nxt-th. For example,
    // currentTileIndex 9 with bases ahead at 14 and 20 and nxt 1 gives 14 - 10 = 4.
    for (int i = 1; i < baseTiles.Count; i++) {
      var index = 0;
      var tilef = baseTiles[i].GetComponent<BoardTile>();
      if (i > 11)
        index = 1;
      var curIndex = tilef.locatorIndexes[index];
      if (curIndex > currentTileIndex + 1) {
        count++;
        basePosition = curIndex;
        if (count == nxt)
          break;
      }
    }
    // With fewer than nxt bases ahead, basePosition keeps the last one found, or 0. A card move
    // then goes one further.
    if (count != nxt && fromCard)
      basePosition += 1;
    return basePosition - (currentTileIndex + 1);
  }
  /// <summary>
  /// to get index distance to next un occuiped base
  /// next means closest next
  /// </summary>
  /// <returns>base tile index</returns>
  public int GetNextUnoccupiedBaseIndex(int currentTileIndex, Config.Level level, int nxt = 1) {
    // Returns an absolute position, not a distance. The first nxt - 1 bases ahead count whatever
    // their occupancy; after that, each occupied base raises the target.
    int basePosition = 0;
    int count = 0;
    var realNXT = nxt;
    var fakeNXT = nxt;
    for (int i = 1; i < baseTiles.Count; i++) {
      var index = 0;
      if (i > 11)
        index = 1;
      var tilef = baseTiles[i].GetComponent<BoardTile>();
      var curIndex = tilef.locatorIndexes[index];
      if (curIndex > currentTileIndex + 1) {
        count++;
        // For nxt 1, an occupied base at 14 followed by an empty one at 20 sets realNXT to 2, so
        // 20 is returned. If no base lies ahead, 0 is returned.
        if (fakeNXT == 1 && tilef.playerObjLst.Count > 0) {
          realNXT++;
        }
        if (fakeNXT > 1)
          fakeNXT--;
        basePosition = curIndex;
        if (count == realNXT)
          break;
      }
    }
    return basePosition;
  }
  /// <summary>
  /// to get index of previous un occuiped base
  /// prev means closest previous
  /// </summary>
  /// <returns>base tile index</returns>
  public int GetPreviousUnoccupiedBaseIndex(int currentTileIndex, int prev = 1) {
    int basePosition = 0;
    int count = 0;
    var fakePrev = prev;
    // Walks backwards over bases behind the current position, including the first entry. Every
    // occupied base raises the target, so the prev-th unoccupied one is returned, or 0 if none lie
    // behind.
    for (int i = baseTiles.Count - 1; i >= 0; i--) {
      var tilef = baseTiles[i].GetComponent<BoardTile>();
      var index = 0;
      if (i > 11)
        index = 1;

      var curIndex = tilef.locatorIndexes[index];
      if (curIndex < currentTileIndex + 1) {
        count++;
        if (tilef.playerObjLst.Count > 0)
          fakePrev++;
        basePosition = curIndex;
        if (count == fakePrev)
          break;
      }
    }
    return basePosition;
  }

  public void SetDecks(object data) {
    // The raw text is kept for sync. "3,7,1~9,2" gives silver [3, 7, 1] and gold [9, 2]; any later
    // segment overwrites gold. An empty value makes int.Parse throw.
    deckDataStr = data.ToString();
    var deckLists = data.ToString().Split("~".ToCharArray());
    deckData = new Config.DeckData();
    for (int i = 0; i < deckLists.Length; i++) {
      var splitlist = deckLists[i].Split(",".ToCharArray());
      List<int> list = new List<int>();
      for (int j = 0; j < splitlist.Length; j++) {
        list.Add(int.Parse(splitlist[j]));
      }
      if (i == 0) {
        deckData.silver = list;
      } else {
        deckData.gold = list;
      }
    }
  }

  public int GetLastBase(int currentTileIndex, Config.Level level) {
    int lastBasePosition = 0;

    if (level == Config.Level.BASERUNNER) {
      // The middle of baseTiles marks the end of the baserunner lap, and the killer ends on the
      // second position of the first base.
      lastBasePosition = baseTiles[baseTiles.Count / 2].GetComponent<BoardTile>().locatorIndexes[0];
    } else {
      lastBasePosition = baseTiles[0].GetComponent<BoardTile>().locatorIndexes[1];
    }
    // Returns the distance to that end; GetLastBaseIndex returns the same position directly.
    return lastBasePosition - (currentTileIndex + 1);
  }

  public int GetLastBaseIndex(Config.Level level) {
    int lastBasePosition = 0;
    if (level == Config.Level.BASERUNNER) {
      lastBasePosition = baseTiles[baseTiles.Count / 2].GetComponent<BoardTile>().locatorIndexes[0];
    } else {
      lastBasePosition = baseTiles[0].GetComponent<BoardTile>().locatorIndexes[1];
    }
    return lastBasePosition;
  }

  public bool IsGameOver() {
    if (ActivePlayersCount() == 1 || SingleTeamPlayersLeft()) {
      return true;
    }
    return false;
  }

  public Config.SyncData CreateSyncData() {
    var syncData = new Config.SyncData();
    var boardDetails = new Config.BoardDetails();
    boardDetails.currentTurn = currentTurn;
    boardDetails.deckDataStr = deckDataStr;
    boardDetails.isFirstTurnBattle = isFirstTurnBattle;
    boardDetails.isReroll = isReroll;
    var gameDetails = new Config.GameDetails();
    gameDetails.friendsRoomName = GameModel.instance.FriendsRoomName;
    gameDetails.fromCreateFriendsRoom = GameModel.instance.FromCreateFriendsRoom;
    gameDetails.gameType = GameModel.instance.gameType;
    gameDetails.isGameOn = GameModel.instance.isGameOn;
    gameDetails.mode = GameModel.instance.mode;
    gameDetails.roomType = GameModel.instance.roomType;
    gameDetails.totalPlayers = GameModel.instance.totalPlayers;

    List<Config.BoardTileDetails> tileDetailsList = new List<Config.BoardTileDetails>();
    int i = 0;
    // index is the 0-based array slot, so a tile with two positions is written twice.
    foreach (var g in tiles) {
      var tileScript = g.GetComponent<BoardTile>();
      var btd = new Config.BoardTileDetails();
      btd.tileName = tileScript.tileName;
      btd.index = i++;
      tileDetailsList.Add(btd);
    }

    var playerDetails = new List<Config.PlayerDetails>();
    foreach (var p in players) {
      var pd = new Config.PlayerDetails();
      pd.currentTileIndex = p.currentTileIndex;
      pd.diceValue = p.diceValue;
      pd.isActive = p.isActive;
      pd.isAIPlayer = p.isAIPlayer;
      pd.isCompetingFTBattle = p.isCompetingFTBattle;
      pd.level = p.level;
      pd.melsavoBucks = p.melsavoBucks;
      pd.turnId = p.myTurnId;
      pd.userId = p.userId;
      pd.username = p.username;
      playerDetails.Add(pd);
    }

    syncData.boardDetails = boardDetails;
    syncData.gameDetails = gameDetails;
    syncData.boardTileDetails = tileDetailsList;
    syncData.playerDetails = playerDetails;
    return syncData;
  }

  public string GetSyncData() {
    var syncData = CreateSyncData();
    // Every call serializes a fresh snapshot and overwrites the "syncData" room property before
    // returning the same XML.
    var serializer = new XmlSerializer(typeof(Config.SyncData));
    string syncXml = "";
    using (var stringWriter = new StringWriter()) {
      serializer.Serialize(stringWriter, syncData);
      syncXml = stringWriter.ToString();
    }
    PhotonModel.instance.SetPhotonRoomProperty("syncData", syncXml);
    return syncXml;
  }
  /// <summary>
  /// to get tile index for reverse direction
  /// </summary>
  /// <returns>tile index distance to move reverse</returns>
  public int GetTileIndexForReverseDirection(int currentIndex) {
    // Finds the first tile covering position currentIndex + 1 and mirrors its slot. On a
    // two-position tile it takes the other position; on a four-position tile, slot 0 swaps with 3
    // and 1 with 2. For example, locators [5, 40] with currentIndex 4 give 39. With no match or
    // another count, currentIndex comes back unchanged.
    for (int i = 0; i < tiles.Length; i++) {
      var indexs = tiles[i].GetComponent<BoardTile>().locatorIndexes;
      var matchSlot = indexs.FindIndex(x => x == currentIndex + 1);
      if (matchSlot > -1) {
        switch (indexs.Count) {
          case 2:
            currentIndex = indexs[1 - matchSlot] - 1;
            break;
          case 4:
            currentIndex = indexs[(4 - matchSlot) - 1] - 1;
            break;
        }
        break;
      }
    }
    return currentIndex;
  }

  public GameObject GetBaseBuyMarkerForPlayer(Config.PlayerColor color) {
    // The color's enum value minus one indexes the list, so value 1 picks element 0.
    return skullPillarsForBaseBuy[(int)color - 1];
  }
}
