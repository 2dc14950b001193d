/*
 * Holds one private BoardTile field and has no methods.
 */
using UnityEngine;

public class AttackController : MonoBehaviour
{
    private BoardTile currentTile;
}
