using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene data of the dice: where each die rests on the board (index = die id - 1), where a throw
/// starts, the special dice material and the face sprites (index = value - 1) shown for the choice.
/// </summary>
public class DiceModel : MonoBehaviour
{
    public static DiceModel instance;

    public List<Transform> _startPosition;
    public Transform _fallPosition;
    public Material specialDiceMaterial;
    public List<Sprite> diceFaces;
    public List<Sprite> specialDiceFaces;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
