/*
 * Mirrors a player's GOJ card count on Player.OnUpdateGOJCardView. The panel is visible only for a
 * count above zero, and its text shows the count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LorvoNex;

public class PlayerGOJCardView : MonoBehaviour
{
    //--- Public Variables ---
    public GameObject gojPanel;
    public TextMeshProUGUI gojCountText;


    void Awake()
    {
        Player.OnUpdateGOJCardView += UpdateGOJCardView;
    }

    void OnDestroy()
    {
        Player.OnUpdateGOJCardView -= UpdateGOJCardView;
    }

    void UpdateGOJCardView(int cardCount)
    {
        // A count of zero, or a negative one, hides the panel; the text is still updated.
        bool on = cardCount > 0;
        gojPanel.SetActive(on);

        gojCountText.text = "" + cardCount;
    }
}
