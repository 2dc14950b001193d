/*
 * Moves one player piece along the board a tile at a time. MovePlayer stores the move details, and
 * StartJump tweens a jump to the next tile. When a jump completes, EachMoveComplete turns the
 * piece on base tiles and then jumps again. Once the step count reaches the dice value, the camera
 * freeze is lifted and a one-second wait runs. MoveComplete then snaps the piece onto its final
 * tile, registers it there and raises OnMoveCompleted. The details field carries state through
 * this whole chain.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMoveHelper : MonoBehaviour {
	public delegate void MoveCompleted(GameObject tileObj, PlayerObj playerObj, int currentTurn);

	public static event MoveCompleted OnMoveCompleted;

	public static Action<GameObject, GameObject> OnAddPlayerToTile;
	public static Action<GameObject> OnAddPlayerToJailTile;
	public static Action OnResetCamera;
    public static Action<bool> OnSetCameraFreeze;

	public InputField dicevalueINput;

	private LorvoNex.Player myPlayer;

	private Config.MoveDetails details;

	private const float JUMP_POWER = 0.05f;

	private const float TURN_TIME = 0.28f;

	private const float TIME = 0.45f;

	/// <summary>
	/// Set to false by MovePlayer and back to true only at the end of MoveComplete, so callers can
	/// poll whether the piece has landed.
	/// </summary>
	public bool isMoveCompleted;

	void Awake()
	{
		myPlayer = GetComponent<LorvoNex.Player>();
	}

	void OnDestroy()
	{
	}

	public void SetAtStartPosition()
	{
		myPlayer.playerObjects[0].obj.transform.position = GetTilePosition(0);
		myPlayer.currentTileIndex = 0;
		OnAddPlayerToTile(BoardData.instance.tiles[0], myPlayer.playerObjects[0].obj);
	}

	public void MovePlayerToJail(GameObject playerLevelObject)
	{
		OnAddPlayerToJailTile(playerLevelObject);
	}

	public void MovePlayer(object obj, bool isBack = false)
	{
		isMoveCompleted = false;

		details = (Config.MoveDetails)obj;
		StartJump();
	}

	public void MovePlayerOnReconnect(object data)
	{
		// Places the piece straight onto the tile at details.currentTileIndex, with no animation
		// and no index offset, unlike MoveComplete.
		Config.MoveDetails details = (Config.MoveDetails)data;

		GameObject _tile = BoardData.instance.tiles[details.currentTileIndex];
		details.levelObj.obj.transform.position = _tile.transform.position;
		OnAddPlayerToTile(_tile, details.levelObj.obj);
	}

	void StartJump()
	{
		if (details.cnt == details.diceValue)
		{
            OnSetCameraFreeze(false);
            WaitBeforeMoveComplete(details);
			return;
		}

		// Each step raises both counters, then jumps to tiles[currentTileIndex - 1]. For example,
		// with index 5 and dice 2, the jumps land on tiles 5 and 6, and MoveComplete records tile
		// 6.
		details.cnt++;
		details.currentTileIndex++;

		Vector3 pos = BoardData.instance.tiles[details.currentTileIndex - 1].transform.position; 

		details.levelObj.obj.transform.DOJump(pos, JUMP_POWER, 1, TIME).OnComplete(OnJumpComplete);
        Utils.PlaySound("BaserunnerSlideMovement");
	}

    void OnJumpComplete()
    {
        EachMoveComplete(details);
    }

    Vector3 GetTilePosition(int index)
	{
		return BoardData.instance.tiles[index].transform.position;
	}

	void WaitBeforeMoveComplete(Config.MoveDetails details)
	{
		CoroutineWorker worker = Utils.CreateCoroutineWorker();
		worker.objData = details;
		worker.OnCoroutineCompleted += MoveComplete;
		worker.StartWaitCoroutine(1f);
	}

	void MoveComplete(object data)
	{
		Config.MoveDetails details = (Config.MoveDetails)data;
		// Subtracts one because the index in details is kept one past the tile the piece landed
		// on.
		myPlayer.currentTileIndex = details.currentTileIndex - 1;

		OnResetCamera();

		GameObject _tile = BoardData.instance.tiles[details.currentTileIndex - 1];
		details.levelObj.obj.transform.position = _tile.transform.position;

		OnAddPlayerToTile(_tile, details.levelObj.obj);

		OnMoveCompleted(_tile, details.levelObj.obj.GetComponent<PlayerObj>(), myPlayer.myTurnId);
		isMoveCompleted = true;
	}

	void EachMoveComplete(object data)
	{
		Config.MoveDetails details = (Config.MoveDetails)data;

		GameObject tile = BoardData.instance.tiles[details.currentTileIndex - 1];
		GameObject playerObj = details.levelObj.obj;

		// Base tiles first rotate the piece to the tile's turnAngle and then jump again; other
		// tiles chain straight to the next jump.
		if (tile.GetComponent<BoardTile>().type == Config.TileType.BASE)
		{
			playerObj.transform.DOLocalRotate(new Vector3(0, tile.GetComponent<BoardTile>().turnAngle, 0), TURN_TIME, RotateMode.Fast)
								.OnComplete(StartJump);
			return;
		}

		StartJump();
	}

	public void AddToTile(GameObject tile, GameObject playerLevelObj, int currentTileIndex)
	{
		OnAddPlayerToTile(tile, playerLevelObj);
	}

	public void ResetCamera()
	{
		OnResetCamera();
	}
}
