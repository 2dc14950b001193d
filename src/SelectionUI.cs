/*
 * One button per dice option. A click, from the user or from AIMoveHelper when the dice object
 * matches, disables every SelectionUI button and tints this one red. After 0.4 seconds it raises
 * OnDiceSelected with its dice object and OnHideDiceSelectionUI with false. SetDetails must have
 * set the dice object and sprite beforehand.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SelectionUI : MonoBehaviour
{
    public static Action<GameObject> OnDiceSelected;    
    public static Action<bool> OnHideDiceSelectionUI;

    /// <summary>
    /// This is private and static, and each instance subscribes in Awake, so one call reaches every
    /// live SelectionUI.
    /// </summary>
    private static Action<bool> OnSetButtonInteractable;

        

    public Image imgDiceValue;
    private GameObject diceObj;



    private void Awake()
    {
        AIMoveHelper.OnAIDiceButtonClicked += OnAIButtonClicked;
        OnSetButtonInteractable += SetButtonInteractable;
    }



    private void OnDestroy()
    {
        AIMoveHelper.OnAIDiceButtonClicked -= OnAIButtonClicked;
        OnSetButtonInteractable -= SetButtonInteractable;
    }



    private void OnEnable()
    {
        // Re-enabling clears the red selection tint.
        transform.GetComponent<Image>().color = Color.white;
    }


    private void SetButtonInteractable(bool on)
    {
        GetComponent<Button>().interactable = on;
    }



    private void OnAIButtonClicked(GameObject selectedDiceObj)
    {
        // The AI event reaches every instance; only the one holding the matching dice object
        // reacts.
        if (diceObj != selectedDiceObj)
            return;

        OnButtonClicked();
    }



    public void OnButtonClicked()
    {
        // All buttons are disabled before the delay, so a second pick can't start during it.
        OnSetButtonInteractable(false);
        transform.GetComponent<Image>().color = Color.red;
        var worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += WaitForUIhighlight;
        worker.StartWaitCoroutine(0.4f);
    }



    private void WaitForUIhighlight(object obj)
    {
        OnDiceSelected(diceObj);
        OnHideDiceSelectionUI(false);
    }



    public void SetDetails(GameObject _diceObj, Sprite diceSprite)
    {
        imgDiceValue.overrideSprite = diceSprite;
        diceObj = _diceObj;
    }
}
