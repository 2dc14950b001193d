using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tracks the tutorial's current tile index on the shared board.
/// </summary>
public class BoardManager : MonoBehaviour {

    public int currentTile;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void NextTile()
    {
        currentTile = currentTile + 1;

        // Skips at most one null tile. It gives no bounds check against the tiles list.
        if( BoardData.instance.tiles[currentTile] == null )
        {
            currentTile = currentTile + 1;
        }
    }
}
