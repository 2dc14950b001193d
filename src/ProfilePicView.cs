/*
 * Shows the shared Utils.instance.profilePic on this object's Image, refreshing it on enable and
 * on LoginController.OnProfilePicUpdated, and lets a click toggle the linked ProfileDetailsView.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicView : MonoBehaviour
{
    public ProfileDetailsView profileDetailsView;

    void Awake()
    {
        LoginController.OnProfilePicUpdated += UpdateProfilePic;
    }

    void OnDestroy()
    {
        LoginController.OnProfilePicUpdated -= UpdateProfilePic;
    }


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        UpdateProfilePic();
    }

    private void UpdateProfilePic()
    {
        GetComponent<Image>().sprite = Utils.instance.profilePic;
    }

    public void OnProfileButtonClick()
    {
        profileDetailsView.ToggleProfileDetails();
    }
}
