/*
 * Holds references to one skull's UI parts (AI indicator, username, dice image and value, timer,
 * clock, skull bucks object, disconnect sprite) and has no behaviour of its own.
 */
using UnityEngine;

public class SkullObjUI : MonoBehaviour
{
    #region Variables
    public UnityEngine.UI.Image AI_Indicator;
    public UnityEngine.UI.Text Username;
    public UnityEngine.UI.Image Dice;
    public UnityEngine.UI.Text DiceValue;
    public GameObject Timer;
    public UnityEngine.UI.Image Clock;

    public GameObject SkullBucks;
    public Sprite DisconnectUI;
    #endregion
}
