/*
 * Drives the login screen. Each button handler forwards the user's choice through a static event
 * (register, credentials, guest, Facebook, Apple, forgot password) and plays a click sound,
 * leaving the actual work to whoever subscribes. Failures come back through
 * LoginController.OnLoginFailed and are shown in errorMsg. LoginPanelView.OnPanelEnabled clears
 * the inputs and the error each time that panel is enabled. Handlers are attached in Awake and
 * detached in OnDestroy, so the static events keep no reference to a destroyed view.
 */
using AppleAuth;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Config;


public class LoginView : MonoBehaviour
{
    public delegate void ShowRegisterScreen();
    public static event ShowRegisterScreen OnShowRegisterScreen;

    public delegate void ShowBackScreen(string screenName);
    public static event ShowBackScreen OnShowBackScreen;

    public delegate void SubmitLoginDetails(string username, string password);
    public static event SubmitLoginDetails OnSubmitLoginDetails;

    public delegate void GuestLoginMethod();
    public static event GuestLoginMethod OnGuestLogin;

    public delegate void FacebookLoginMethod();
    public static event FacebookLoginMethod OnFacebookLogin;

    public delegate void AppleLoginMethod();
    public static event AppleLoginMethod OnAppleLogin;

    public delegate void ShowForgotPassword();
    public static event ShowForgotPassword OnShowForgotPassword;

    public InputField username;
    public InputField password;

    public GameObject loginWithFacebook;

    public Button butNormalLogin;
    public Button butGuestLogin;
    public Button butForgotPassword;
    public Button butRegister;

    public Button butFacebookLogin;
    public Button butAppleLogin;

    public Text errorMsg;

    void Awake()
    {
        // The Apple button stays visible only when running as the iPhone player and
        // AppleAuthManager reports the platform as supported; every other case hides it.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (AppleAuthManager.IsCurrentPlatformSupported)
            {
                butAppleLogin.gameObject.SetActive(true);
            }
            else
            {
                butAppleLogin.gameObject.SetActive(false);
            }
        }
        else
        {
            butAppleLogin.gameObject.SetActive(false);
        }

        // These are static events, so each subscription here must be matched by the removal in
        // OnDestroy.
        LoginController.OnLoginFailed += LoginFailed;
        LoginPanelView.OnPanelEnabled += Reset;

        butFacebookLogin.onClick.AddListener(FacebookLogin);
        butAppleLogin.onClick.AddListener(AppleLogin);
        butForgotPassword.onClick.AddListener(ForgotPassword);
        butGuestLogin.onClick.AddListener(GuestLogin);
        butNormalLogin.onClick.AddListener(SubmitLogin);
        butRegister.onClick.AddListener(ConnectButtonClicked);
    }

    void OnDestroy()
    {
        LoginController.OnLoginFailed -= LoginFailed;
        LoginPanelView.OnPanelEnabled -= Reset;

        butFacebookLogin.onClick.RemoveListener(FacebookLogin);
        butAppleLogin.onClick.RemoveListener(AppleLogin);
        butForgotPassword.onClick.RemoveListener(ForgotPassword);
        butGuestLogin.onClick.RemoveListener(GuestLogin);
        butNormalLogin.onClick.RemoveListener(SubmitLogin);
        butRegister.onClick.RemoveListener(ConnectButtonClicked);
    }

    // Start is called before the first frame update
    void Start()
    {
        
        // On PC builds the whole loginWithFacebook object is hidden. This is a different object
        // from butFacebookLogin, whose listener is still attached in Awake.
        if(Statics.IsPCBuild)
        {
            loginWithFacebook.SetActive(false);
        }        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ConnectButtonClicked()
    {
        OnShowRegisterScreen();
        Utils.PlaySound("ButtonClick");
    }

    public void SubmitLogin()
    {
        // The raw text of both fields is passed on unchanged.
        OnSubmitLoginDetails(username.text, password.text);
        Utils.PlaySound("ButtonClick");
    }

    public void GuestLogin()
    {
        OnGuestLogin();
        Utils.PlaySound("ButtonClick");
    }

    public void FacebookLogin()
    {
        OnFacebookLogin();
        Utils.PlaySound("ButtonClick");
    }

    public void AppleLogin()
    {
        OnAppleLogin();
        Utils.PlaySound("ButtonClick");
    }

    public void ForgotPassword()
    {
        OnShowForgotPassword();
        Utils.PlaySound("ButtonClick");
    }

    /// <summary>
    /// Shows the server's message from the failed login response.
    /// </summary>
    private void LoginFailed(APIResponse response)
    {
        this.errorMsg.text = response.message;
        this.errorMsg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs whenever LoginPanelView is enabled, so returning to the panel starts with empty fields
    /// and a hidden error.
    /// </summary>
    private void Reset()
    {
        this.username.text = "";
        this.password.text = "";

        this.errorMsg.text = "";
        this.errorMsg.gameObject.SetActive(false);
    }

    public void TestLogin(string credentials)
    {
        // Expects credentials in the form "user/pass". For example, "user1/pass1" fills the
        // username with "user1" and the password with "pass1". With "a/b/c", only "a" and "b" are
        // used. After filling the fields it submits them through the same path as the login
        // button.
        string[] cArr = credentials.Split("/".ToCharArray());
        this.username.text = cArr[0];
        this.password.text = cArr[1];

        this.SubmitLogin();
    }
}
