/*
 * Drives Facebook sign-in and turns its result into a login form for the server. A login request
 * from LoginView or LoginController initializes the SDK if needed, then either reuses an existing
 * session or asks for the public_profile and email read permissions; both paths end by raising
 * OnLoadFBDetails. When FacebookModel answers with OnProcessFBDetails, its stored details are
 * packed into a WWWForm and passed on through OnProcessLogin. A failed or cancelled login hides
 * the loading indicator and raises OnLoginFailed with a fixed message.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using Config;

public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// Fetched from the same GameObject in Awake; ProcessFBDetails reads the email, name and user
    /// id from it.
    /// </summary>
    FacebookModel fbModel;

    public delegate void LoadFBDetailsMethod();
    public static event LoadFBDetailsMethod OnLoadFBDetails;

    public delegate void ProcessFBLoginMethod(WWWForm loginForm);
    public static event ProcessFBLoginMethod OnProcessLogin;

    public delegate void LoginFailed(string msg);
    public static event LoginFailed OnLoginFailed;

    void Awake()
    {
        LoginView.OnFacebookLogin += HandleFBLogin;
        LoginController.OnFacebookLogin += HandleFBLogin;
        FacebookModel.OnProcessFBDetails += ProcessFBDetails;
        MainMenuView.OnFBClicked += MainMenuFBClicked;
        fbModel = GetComponent<FacebookModel>();
    }

    void OnDestroy()
    {
        LoginView.OnFacebookLogin -= HandleFBLogin;
        LoginController.OnFacebookLogin -= HandleFBLogin;
        FacebookModel.OnProcessFBDetails -= ProcessFBDetails;
        MainMenuView.OnFBClicked -= MainMenuFBClicked;
    }

    void Start()
    {

    }

    void Update()
    {
        
    }

    void HandleFBLogin()
    {
        // The loading indicator is hidden in this class only on the failure path; success leaves
        // it to later listeners.
        Utils.ShowLoading(true);

        if (!FB.IsInitialized)
            InitializeFB();
        else
            OnInitComplete();
    }

    void InitializeFB()
    {
        // OnInitComplete is the init callback, so an uninitialized SDK and an initialized one both
        // end up in the same code.
        FB.Init(OnInitComplete);
    }

    void OnInitComplete()
    {
        FB.ActivateApp();
        if (FB.IsLoggedIn)
        {
            OnLoadFBDetails();
        }
        else
        {
            CallFBLogin();
        }
    }

    void CallFBLogin()
    {
        List<string> permission = new List<string>();
        permission.Add("public_profile");
        permission.Add("email");

        FB.LogInWithReadPermissions(permission, HandleResult);
    }

    protected void HandleResult(IResult result)
    {
        // A result counts as failure when it is null, carries an error, has an empty raw result,
        // or was cancelled by the user.
        if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult) || result.Cancelled)
        {
            FBLoginFailed();
            return;
        }

        FBLoginSuccess(result.RawResult);
    }

    void FBLoginFailed()
    {
        Utils.ShowLoading(false);
        OnLoginFailed("Facebook Login Failed.");
    }

    void FBLoginSuccess(string result)
    {
        OnLoadFBDetails();
    }

    void ProcessFBDetails()
    {
        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform_id", ((int)Platform.FB));
        form.AddField("email", fbModel.email);
        form.AddField("name", fbModel.flName);
        // The full name is sent as both name and username.
        form.AddField("username", fbModel.flName);
        form.AddField("facebookId", fbModel.userId);

        OnProcessLogin(form);
    }

    void MainMenuFBClicked()
    {
        if (FB.IsLoggedIn)
        {
            Utils.CreateMessageBox(true, "Sharing Post");
        }
        else
        {
            string msg = "Login with facebook to play with friends and share posts.";
            // Desktop standalone players get a different message in place of the login prompt.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) {
                msg = "Facebook Login not supported in pc build. To play with facebook you can download our app from app store.";
            }
            Utils.CreateMessageBox(true, msg);
        }
    }
}
