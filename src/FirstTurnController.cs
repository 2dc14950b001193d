using System.Collections.Generic;
using LorvoNex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a player list. No behaviour is defined in this class.
/// </summary>
public class FirstTurnController : MonoBehaviour
{
    List<Player> players;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
