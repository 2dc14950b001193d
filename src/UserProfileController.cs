/*
 * Keeps the signed-in player's profile in the sibling UserProfileModel and keeps the server in
 * step with it. Handlers attached in Awake change coins, gold, avatars or the current avatar in
 * the model, and most then post the whole profile through SaveUserData. Login fills the model and
 * either starts a rejoin or clears the stored room name, and a refresh reloads the model only when
 * the server reports success.
 */
using Photon.Pun;
using UnityEngine;
using LorvoNex;
using System;
using UnityEngine.SceneManagement;

public class UserProfileController : MonoBehaviour
{
    #region Events

    public delegate void UpdateCoinsPanel(int skullybucks, int golddollars);
    public static event UpdateCoinsPanel OnUpdateCoinsPanel;
    public static Action OnRejoinGameAfterLogin;
    #endregion

    #region Unity Methods

    private void Awake()
    {
        LoginController.OnLoginSuccess += this.SetUserProfile;
        CoinsPanelView.OnEnableCoinsPanel += GetCoinsDetails;
        CurrencyConverterView.OnConvertButtonClicked += UpdateCurrency;
        Utils.OnSaveUserData += SaveUserData;
        Utils.OnUpdateMelsavoBucks += UpdateMelsavoBucks;
        Utils.OnUpdateGoldDollars += UpdateGoldDollars;
        CharacterSelectionView.OnCharacterBuyCompleted += UpdatePurchasedAvatars;
        CharacterSelectionView.OnSelectCharacter += UpdateCurrentAvatar;
        WinController.OnSetWinMelsavoBucks += SetWinMelsavoBucks;
        BoardView.OnUpdateUserWinData += UpdateUserWinDetails;
        RefreshPlayerDetailsView.OnRefreshUserDetails += RefreshUserData;

        userModel = GetComponent<UserProfileModel>();
        // Each endpoint field starts as a relative path and is prefixed with the base URL here
        // once; for example, saveUserData becomes the base URL followed by saveUserData.
        saveDataURL = Config.Statics.baseURL + saveDataURL;
        saveWinDataURL = Config.Statics.baseURL + saveWinDataURL;
        refreshDetailsAPI = Config.Statics.baseURL + refreshDetailsAPI;
    }

    private void OnDestroy()
    {
        LoginController.OnLoginSuccess -= this.SetUserProfile;
        CoinsPanelView.OnEnableCoinsPanel -= GetCoinsDetails;
        CurrencyConverterView.OnConvertButtonClicked -= UpdateCurrency;
        Utils.OnSaveUserData -= SaveUserData;
        Utils.OnUpdateMelsavoBucks -= UpdateMelsavoBucks;

        Utils.OnUpdateGoldDollars -= UpdateGoldDollars;
        CharacterSelectionView.OnCharacterBuyCompleted -= UpdatePurchasedAvatars;
        CharacterSelectionView.OnSelectCharacter -= UpdateCurrentAvatar;
        WinController.OnSetWinMelsavoBucks -= SetWinMelsavoBucks;

        BoardView.OnUpdateUserWinData -= UpdateUserWinDetails;
        RefreshPlayerDetailsView.OnRefreshUserDetails -= RefreshUserData;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #endregion
    #region Gameplay
    private UserProfileModel userModel;

    private string saveDataURL = "saveUserData";
    private string saveWinDataURL = "saveWinData";
    private string refreshDetailsAPI = "GetPlayerDetails";

    /// <summary>
    /// Gets the coins for this user
    /// </summary>
    private void GetCoinsDetails()
    {
        // Reports the balances already in the model without a server round trip.
        OnUpdateCoinsPanel(userModel.skullybucks, userModel.goldolars);
    }

    /// <summary>
    /// Initialize all user details
    /// </summary>
    /// <param name="response"></param>
    private void SetUserProfile(Config.APIResponse response)
    {
        userModel.SetData(response);
        Utils.ShowScreen("MainMenu");

        // A rejoin is raised only when the login came from a rejoin attempt and the player did not
        // choose to continue an offline game; otherwise the saved room name is deleted so nothing
        // is left to resume.
        if(userModel.FromRejoinRoom && !userModel.ContinueWithOfflineGame)
        {
            OnRejoinGameAfterLogin();
        }
        else
        {
            Utils.DeletePlayerPrefs("room_name");
        }
    }

    /// <summary>
    /// Process save user details
    /// </summary>
    private void SaveUserData()
    {
        WWWForm form = userModel.CreateUserDataForm();
        // No completion or error handler is attached, so the response is not read and the local
        // changes stay as they are.
        Utils.CreateCoroutineWorker().StartProcessingAPI(saveDataURL, form, true);
    }

    private void RefreshUserData()
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", userModel.user_id);

        CoroutineWorker cr = Utils.CreateCoroutineWorker();
        cr.OnCoroutineCompleted += ProcessRefreshAPI;
        cr.StartProcessingAPI(refreshDetailsAPI, form, true);
    }

    private void ProcessRefreshAPI(object data)
    {
        Config.APIResponse response = JsonUtility.FromJson<Config.APIResponse>((string)data);
        // A response with status false leaves the model unchanged, and no error handler is
        // attached to this request.
        if (response.status == true)
        {
            userModel.RefreshData(response);
        }
    }

    /// <summary>
    /// Update user on currency conversion
    /// </summary>
    /// <param name="skullybucks">Currency to conver to gold dollars</param>
    /// <param name="golddollars">Gold dollars of user</param>
    private void UpdateCurrency(string skullybucks, string golddollars)
    {
        // The conversion applies only when the balance covers it; with 100 skullybucks, converting
        // 150 changes nothing, while converting 40 for 4 gold leaves 60 and adds 4. SaveUserData
        // runs in either case.
        if (userModel.skullybucks >= int.Parse(skullybucks))
        {
            userModel.skullybucks -= int.Parse(skullybucks);
            userModel.goldolars += int.Parse(golddollars);
        }
        SaveUserData();
    }

    /// <summary>
    /// Add/subtract skullybucks
    /// </summary>
    /// <param name="skullybucks">Amount of skullybucks</param>
    /// <param name="add">True - Add, False - Subtract</param>
    private void UpdateMelsavoBucks(int skullybucks, bool add)
    {
        // The amount is applied as given, with the add flag choosing the sign, and the new total
        // is saved at once.
        if(add){
            userModel.skullybucks += skullybucks;
        }
        else{
            userModel.skullybucks -= skullybucks;
        }
        SaveUserData();
    }

    /// <summary>
    /// Add/subtract golddollars
    /// </summary>
    /// <param name="golddollars">Amount of Gold as per in-game task</param>
    /// <param name="add">True - Add, False - Subtract</param>
    private void UpdateGoldDollars(int golddollars, bool add)
    {
        if(add){
            userModel.goldolars += golddollars;
        }
        else{
            userModel.goldolars -= golddollars;
        }
        SaveUserData();
    }

    /// <summary>
    /// Update user purchased avatars and update in server too
    /// </summary>
    /// <param name="avatarId">Newly purchased avatar id</param>
    private void UpdatePurchasedAvatars(int avatarId)
    {
        // Avatar ids are stored as strings, and the Contains check keeps duplicates out, but the
        // profile is saved even when the avatar was already owned.
        if(!userModel.purchasedAvatars.Contains(avatarId.ToString())){
            userModel.purchasedAvatars.Add(avatarId.ToString());
        }
        
        SaveUserData();
    }

    private void UpdateCurrentAvatar(int avatarId)
    {
        userModel.currentAvatarId = avatarId;
        SaveUserData();
    }

    private void SetWinMelsavoBucks(int skullybucks)
    {
        UpdateMelsavoBucks(skullybucks, true);
    }

    private void UpdateUserWinDetails()
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", userModel.user_id);

        CoroutineWorker cr = Utils.CreateCoroutineWorker();
        cr.OnCoroutineCompleted += ProcessWinAPIResult;
        // Success and error both route to the same handler, so the outcome of the request does not
        // change what happens next.
        cr.OnCoroutineError += ProcessWinAPIResult;
        cr.StartProcessingAPI(saveWinDataURL, form, true);
    }

    private void ProcessWinAPIResult(object data)
    {
        // The game clock is frozen only in offline play, and the time scale is left as it is
        // online.
        if(PhotonNetwork.OfflineMode){
            Time.timeScale = 0;
        }
    }

    #endregion
}
