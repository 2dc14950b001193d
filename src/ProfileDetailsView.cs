using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel with the user's details, opened and closed by tapping the profile picture.
/// </summary>
public class ProfileDetailsView : MonoBehaviour
{
    public GameObject detailsPanel;
    public Text usernameText;
    public Text skullybucksText;
    public Text goldDollarsText;

    public void ToggleProfileDetails()
    {
        bool show = !detailsPanel.activeSelf;
        if (show)
        {
            UserProfileModel user = UserProfileModel.instance;
            usernameText.text = user.username;
            skullybucksText.text = user.skullybucks.ToString();
            goldDollarsText.text = user.goldolars.ToString();
        }
        detailsPanel.SetActive(show);
        Utils.PlaySound("ButtonClick");
    }
}
