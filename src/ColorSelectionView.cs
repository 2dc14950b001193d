using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour picker: each toggle is named after a PlayerColor ("RED", "GREEN", ...). The colour is
/// passed on when a toggle is switched on, and the one already on is passed on when the screen opens.
/// </summary>
public class ColorSelectionView : MonoBehaviour
{
    public static Action<string> OnColorToggleClicked;

    public List<Toggle> colorToggles;

    void Start()
    {
        foreach (Toggle toggle in colorToggles)
        {
            string colorName = toggle.gameObject.name;
            toggle.onValueChanged.AddListener((bool on) =>
            {
                if (on)
                    OnColorToggleClicked(colorName);
            });
        }
    }

    void OnEnable()
    {
        Toggle selected = colorToggles.Find(x => x.isOn);
        if (selected != null && OnColorToggleClicked != null)
            OnColorToggleClicked(selected.gameObject.name);
    }
}
