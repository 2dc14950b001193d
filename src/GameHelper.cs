/*
 * An empty MonoBehaviour base that GameController derives from.
 */
using UnityEngine;

public class GameHelper : MonoBehaviour
{
    
}
