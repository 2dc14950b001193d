/*
 * Reads the active toggle's GameObject name as the player count, raises OnPlayerToggleClicked with
 * it and opens nextScreen.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectionView : MonoBehaviour
{
    #region CALLBACKS_VARIABLES

    public static Action<string, bool> OnPlayerToggleClicked;
    #endregion

    #region PUBLIC_VARIABLES

    public ToggleGroup tglNoOfPlayers;
    public string nextScreen;
    #endregion

    #region CUSTOM_METHODS

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void NextButtonClicked()
    {
        // Needs an active toggle in the group, since First() throws on an empty sequence.
        string noOfPlayersStr = tglNoOfPlayers.ActiveToggles().First().name;

        bool isGlobal = false;

        // The check ignores case: a toggle named "Global" sends ("4", true), while one named "3"
        // sends ("3", false).
        if(noOfPlayersStr.ToLower() == "global")
        {
            isGlobal = true;
            noOfPlayersStr = "4";
        }

        OnPlayerToggleClicked(noOfPlayersStr, isGlobal);
        Utils.ShowScreen(nextScreen);
    }
    #endregion
}
