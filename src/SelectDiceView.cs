/*
 * Shows or hides the dice selection panel on events from DiceController, SelectionUI and
 * BoardController. Hiding it stops the skull audio. Showing it plays the make-choice audio unless
 * BoardData reports autoplay.
 */
using UnityEngine;

public class SelectDiceView : MonoBehaviour
{
    //--- Public Variables ---
    public GameObject selectDicePanel;

    void Awake()
    {
        DiceController.OnShowDiceSelectionUI += ShowDiceSelectionUI;
        SelectionUI.OnHideDiceSelectionUI += ShowDiceSelectionUI;
        BoardController.OnShowHideUI += ShowDiceSelectionUI;
    }

    void OnDestroy()
    {
        DiceController.OnShowDiceSelectionUI -= ShowDiceSelectionUI;
        SelectionUI.OnHideDiceSelectionUI -= ShowDiceSelectionUI;
        BoardController.OnShowHideUI -= ShowDiceSelectionUI;
    }

    void ShowDiceSelectionUI(bool on)
    {
        if(!on)
        {
            // Audio is stopped whenever the panel hides, even if it was already hidden.
            SkullAnimationController.instance.StopAudio();
        }
        else if(!BoardData.instance.IsAutoPlay)
        {
            SkullAnimationController.instance.PlayMakeChoiceAudio(null);
        }

        selectDicePanel.SetActive(on);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
