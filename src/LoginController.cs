/*
 * Runs every sign-in path against the server and keeps the local session in PlayerPrefs. Normal,
 * guest, Facebook and Apple logins post a WWWForm to the user_login endpoint through ProcessAPI,
 * while a returning user is auto-logged in by stored user id, or handed to the Facebook flow if
 * the stored session is a Facebook one. Every reply goes through ProcessLoginAPIResult, which
 * raises OnLoginSuccess or OnLoginFailed. Success saves the user id, login flag and platform;
 * logout and any login error wipe all PlayerPrefs and return to the Login screen.
 */
using UnityEngine;
using Facebook.Unity;
using Config;

public class LoginController : MonoBehaviour
{
    string loginURL = "user_login";
    string autoLoginURL = "user_autoLogin";

    /// <summary>
    /// When true, normal logins skip the server and are checked locally by UseTestCredentials,
    /// whose replies are APIResponse objects rather than JSON.
    /// </summary>
    private bool testLogin = false;

    private bool isFBLogin
    {
        get
        {
            // The stored platform covers a restarted app whose SDK does not yet report a session;
            // LoginSuccessful writes it.
            bool storedFBLogin = PlayerPrefs.HasKey("platform") && PlayerPrefs.GetInt("platform") == ((int)Platform.FB);
            return FB.IsLoggedIn || storedFBLogin;
        }
    }

    public delegate void LoginSuccess(APIResponse response);
    public static event LoginSuccess OnLoginSuccess;

    public delegate void LoginFailed(APIResponse response);
    public static event LoginFailed OnLoginFailed;

    public delegate void LoginTestCredentials(string username, string password);
    public static event LoginTestCredentials OnTestLogin;

    public delegate void FacebookLogin();
    public static event FacebookLogin OnFacebookLogin;

    public delegate void ProfilePicUpdated();
    public static event ProfilePicUpdated OnProfilePicUpdated;

    public delegate void SessionStarted();
    public static event SessionStarted OnSessionStarted;

    public delegate void SessionClosed();
    public static event SessionClosed OnSessionClosed;

    void Awake()
    {
        LoginView.OnSubmitLoginDetails += ProcessNormalLogin;
        LoginView.OnGuestLogin += ProcessGuestLogin;
        LoginView.OnShowForgotPassword += ForgotPassword;
        FacebookController.OnProcessLogin += ProcessFaceBookLogin;
        AppleController.OnProcessLogin += ProcessAppleLogin;
        FacebookController.OnLoginFailed += ErrorOnLogin;
        AppleController.OnLoginFailed += ErrorOnLogin;
        SessionManager.OnSessionFailed += ErrorOnLogin;
        BackButtonView.OnLogOut += CallLogout;
        // The controller listens to its own events, so raising OnLoginSuccess or OnTestLogin
        // reaches these handlers as well as any outside listeners.
        OnLoginSuccess += LoginSuccessful;
        OnTestLogin += UseTestCredentials;

        // The relative endpoint names become full URLs here, before Start issues any request.
        loginURL = Statics.baseURL + loginURL;
        autoLoginURL = Statics.baseURL + autoLoginURL;
    }

    void OnDestroy()
    {
        LoginView.OnSubmitLoginDetails -= ProcessNormalLogin;
        LoginView.OnGuestLogin -= ProcessGuestLogin;
        LoginView.OnShowForgotPassword -= ForgotPassword;
        FacebookController.OnProcessLogin -= ProcessFaceBookLogin;
        AppleController.OnProcessLogin -= ProcessAppleLogin;
        FacebookController.OnLoginFailed -= ErrorOnLogin;
        AppleController.OnLoginFailed -= ErrorOnLogin;
        SessionManager.OnSessionFailed -= ErrorOnLogin;
        BackButtonView.OnLogOut -= CallLogout;
        OnLoginSuccess -= LoginSuccessful;
        OnTestLogin -= UseTestCredentials;
    }

    void Start()
    {
        CheckUserLoggedIn();
    }

    void CheckUserLoggedIn()
    {
        if (Utils.instance.isUserLogin)
        {
            if (isFBLogin)
            {
                // FacebookController handles this by restarting the SDK flow, which comes back
                // through OnProcessLogin to ProcessFaceBookLogin.
                OnFacebookLogin();
                return;
            }
            // Uses the id that LoginSuccessful saved on an earlier login.
            ProcessAutoLogin(PlayerPrefs.GetInt("userid"));
        }
        else
        {
            Utils.ShowScreen("Settings");
        }
    }

    void Update()
    {
        
    }

    void ForgotPassword()
    {
        Utils.ShowScreen("ResetPassword");
    }

    /***************NORMAL LOGIN PROCESS*************/

    private void ProcessNormalLogin(string username, string password)
    {
        if(testLogin)
        {
            OnTestLogin(username, password);
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("username", username);
            form.AddField("password", password);
            form.AddField("platform_id", ((int)Platform.NORMAL));
            form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
            ProcessAPI(loginURL, form);
        }
    }

    void ProcessGuestLogin()
    {
        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform_id", ((int)Platform.GUEST));
        ProcessAPI(loginURL, form);
    }

    /************FACEBOOK LOGIN PROCESS************/

    void ProcessFaceBookLogin(WWWForm loginForm)
    {
        ProcessAPI(loginURL, loginForm);
    }

    void ProcessAppleLogin(WWWForm loginForm)
    {
        ProcessAPI(loginURL, loginForm);
    }

    void ProcessAPI(string url, WWWForm form)
    {
        // Each request gets a new worker wired to the same result and error handlers, so a network
        // error takes the same path as a failed login.
        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += ProcessLoginAPIResult;
        worker.OnCoroutineError += ErrorOnLogin;
        worker.StartProcessingAPI(url, form, true);
    }

    void ProcessAutoLogin(int user_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", user_id);
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        ProcessAPI(autoLoginURL, form);
    }

    void ProcessLoginAPIResult(object obj)
    {
        APIResponse response = null;

        // Test replies arrive as APIResponse objects, server replies as JSON strings.
        if(testLogin)
            response = (APIResponse)obj;
        else
            response = JsonUtility.FromJson<APIResponse>((string)obj);

        if (response.status) //login success
        {
            OnLoginSuccess(response);
        }
        else
        {
            OnLoginFailed(response);
            // A rejected auto-login for a user marked as logged in also clears the stored session,
            // so the next start shows the login flow instead of retrying.
            if (Utils.instance.isUserLogin)
            {
                CallLogout();
            }
        }
    }

    void LoginSuccessful(APIResponse response)
    {
        Utils.ShowScreen("MainMenu");
        // Only the first entry of data is used; userid and platform are the keys CheckUserLoggedIn
        // and isFBLogin read on the next start.
        Utils.SetPlayerPrefs("userid", response.data[0].user_id);
        Utils.SetPlayerPrefs("isLogin", 1);
        Utils.SetPlayerPrefs("platform", response.data[0].userplatform);
        OnSessionStarted();
        OnProfilePicUpdated();
    }

    void UseTestCredentials(string username, string password)
    {
        if(username == "testplayer" && password == "123456")
        {
            ProcessLoginAPIResult(new APIResponse(true));
        }
        else
        {
            ProcessLoginAPIResult(new APIResponse(false, "Invalid Username/Password"));
        }
    }

    void CallLogout()
    {
        // DeleteAll removes every stored preference, not only the login keys.
        PlayerPrefs.DeleteAll();

        if (FB.IsLoggedIn)
            FB.LogOut();
        
        OnSessionClosed();
        ShowLoginScreen();
    }
    
    public void ErrorOnLogin(string msg)
    {
        CallLogout();
        // CallLogout has already shown the Login screen; the OK handler shows it again once the
        // message box is dismissed.
        Utils.CreateMessageBox(true, msg, false).OnOkClicked += ShowLoginScreen;
    }

    void ShowLoginScreen()
    {
        Utils.ShowScreen("Login");
    }
}
