/*
 * Holds the signed-in user's profile as a singleton filled from API responses. SetData sets every
 * field after login, while RefreshData only updates currency, payment status and purchased
 * avatars. CreateUserDataForm sends the editable values back as form fields. PlayerPrefs keys tell
 * whether a room can be rejoined or an offline game continued.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Config;
using UnityEngine.Purchasing;

public class UserProfileModel : MonoBehaviour
{

    public string username;
    public int user_id;
    public int skullybucks;
    public int goldolars;
    public int gender;
    public int platform;
    public int currentAvatarId;

    bool isFullVersionPurchased;
    public static UserProfileModel instance = null;

    public List<string> purchasedAvatars = new List<string>();

    /// <summary>
    /// Any saved room_name key counts, whatever its value.
    /// </summary>
    public bool FromRejoinRoom { get { return PlayerPrefs.HasKey("room_name"); } }

    /// <summary>
    /// GameModel.SetGameMode stores this key as "True" or "False". Any other stored text makes
    /// bool.Parse throw.
    /// </summary>
    public bool ContinueWithOfflineGame { get { return PlayerPrefs.HasKey("isOffline") && bool.Parse(PlayerPrefs.GetString("isOffline")); } }

    /// <summary>
    /// Separate from the platform field. It reads PlayerPrefs and returns 0 when no value is saved,
    /// whereas PhotonModelHelper.PlatformId reads the field.
    /// </summary>
    public int Platform
    {
        get
        {
            return PlayerPrefs.GetInt("platform");
        }
        set
        {
            PlayerPrefs.SetInt("platform", value);
        }
    }
    void Awake()
    {

        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    //Sets the initial User details after Login API success
    public void SetData(APIResponse response)
    {
        // All values come from the first data entry, so the response must hold at least one.
        user_id = response.data[0].user_id;
        username = response.data[0].user_name;
        skullybucks = response.data[0].skullybucks;
        goldolars = response.data[0].goldolars;
        gender = response.data[0].gender;
        platform = response.data[0].userplatform;

        UpdateFreeVersion(response.data[0].user_payment_status);
        SetPurchasedAvatars(response.data[0].purchasedAvatars);

        currentAvatarId = response.data[0].currentAvatar;
    }
    /// <summary>
    /// A null list keeps the previous avatars. For example, ",3,7," becomes ["3", "7"].
    /// </summary>
    void SetPurchasedAvatars(string avatarsList)
    {
        if (avatarsList != null)
        {
            purchasedAvatars = avatarsList.Trim(",".ToCharArray()).Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }

    //Refreshes all the details from API response
    public void RefreshData(APIResponse response)
    {
        skullybucks = response.data[0].skullybucks;
        goldolars = response.data[0].goldolars;

        UpdateFreeVersion(response.data[0].user_payment_status);
        SetPurchasedAvatars(response.data[0].purchasedAvatars);
    }

    public WWWForm CreateUserDataForm()
    {
        WWWForm _form = new WWWForm();
        _form.AddField("user_id", user_id);
        _form.AddField("skullybucks", skullybucks);
        _form.AddField("golddollars", goldolars);
        _form.AddField("purchasedAvatars", Statics.ListToString(purchasedAvatars));
        _form.AddField("currentAvatar", currentAvatarId);

        return _form;
    }
    public WWWForm CreateUserFullVersionForm()
    {
        WWWForm _form = new WWWForm();
        _form.AddField("user_id", user_id);

        return _form;
    }

    /// <summary>
    /// Only the exact text "true" counts as purchased. The result is mirrored into
    /// Statics.IsFullVersion for the rest of the game.
    /// </summary>
    public void UpdateFreeVersion(string status)
    {
        isFullVersionPurchased = status == "true";
        Statics.IsFullVersion = isFullVersionPurchased;
    }
}
