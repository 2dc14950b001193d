/*
 * Runs a sign-in flow built on the Facebook Unity SDK and PlayerPrefs. Awake starts the SDK and
 * reads the saved "LoggedType", then either shows the login screen or calls InitSession, which for
 * a saved Facebook login asks the Graph "me" endpoint again with the stored token. A new login
 * runs LoginUsingFacebook, AuthCallback, GetFBUserDetails and GetFBUserProfilePic, and each step
 * starts the next. Together they fill _FBLoginResponse, write tokens to PlayerPrefs, set the name
 * and picture, and hide the login and loading screens. LogoutFacebook erases all PlayerPrefs and
 * shows the login screen again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FacebookLoginManager : MonoBehaviour
{
    /// <summary>
    /// Runs once, and DontDestroyOnLoad keeps this object and its coroutines alive across scene
    /// loads. LogType is read before the branches below and is the empty string when no login was
    /// saved.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        LogType = PlayerPrefs.GetString("LoggedType");
        if(!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }

        // On first run "fbtkn" is filled with a fixed marker string, so the key exists on later
        // launches. facebookToken keeps its serialized value until GetFBUserDetails sets it.
        if(PlayerPrefs.HasKey("fbtkn"))
        {
             facebookToken = PlayerPrefs.GetString("fbtkn");
             print("Facebook token loaded");
        }
        else
        {
            PlayerPrefs.SetString("fbtkn", "fb_token_is_set");
        }

        if(LogType == "Offline")
        {
            InitSession();
        }
        else
        {
            // When there is no offline login and no network, the login screen is shown and every
            // PlayerPrefs key is erased, including "LoggedType" and the token key just written, so
            // the next launch starts like a first run.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                LoginScreen.SetActive(true);

                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
            }
            else
            {
                InitSession();
            }
        }
    }

    /// <summary>
    /// Reads "LoggedType" again so the method also works after a login has saved a new value. Only
    /// "Facebook" starts network work. "Offline" and "Google" just hide the login screen, and any
    /// other value, such as the empty string after a wipe, changes nothing.
    /// </summary>
    public void InitSession()
    {
        LogType = PlayerPrefs.GetString("LoggedType");
        print("login type : "+ LogType);
        if(LogType.Equals("Facebook"))
        {
            // Reads "fbToken", the key GetFBUserDetails writes with the login access token, not
            // the "fbtkn" key checked in Awake.
            string fbToken = PlayerPrefs.GetString("fbToken");
            print(" I am in phone part facebook");
            string fbRUrl = "https://graph.facebook.com/me?access_token=" + fbToken + "&fields=id,name,first_name,last_name,email,picture";
            StartCoroutine(GetFBUserDetails(fbRUrl));

            LoadingScreen.SetActive(true);
        }
        else if(LogType.Equals("Offline"))
        {
            LoginScreen.SetActive(false);
        }
        else if(LogType.Equals("Google"))
        {
            LoginScreen.SetActive(false);
        }
    }

    #region FacebookMethods
    /// <summary>
    /// Passed to FB.Init, and activates the app only once the SDK reports that it is initialised.
    /// </summary>
    void InitCallback()
    {
        if(FB.IsInitialized)
        {
            FB.ActivateApp();
        }        
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    public void LogoutFacebook()
    {
        Debug.Log("Facebook Logout");
        FB.LogOut();

        // DeleteAll clears every saved key, not only the login keys, so the LogType read below is
        // the empty string.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        SettingScreen.SetActive(false);
        LoginScreen.SetActive(true);

        LogType = PlayerPrefs.GetString("LoggedType");
    }

    public void LoginUsingFacebook()
    {
        var permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    /// <summary>
    /// Returns early on a null result, an error or a cancel. Only a non-empty raw result with
    /// FB.IsLoggedIn true saves "Facebook" as the login type and starts the user-details request.
    /// </summary>
    void AuthCallback(IResult result)
    {
        if (result == null)
        {
            Debug.LogError("Facebook Login Callback Null!");
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Facebook Login Error Callback : " + result.Error);
            return;
        }

        if (result.Cancelled)
        {
            Debug.LogError("User cancelled login!");
            Debug.LogError("Facebook Login Error Callback Cancelled : " + result.RawResult);
            return;
        }

        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Facebook Login Success Callback");
            // The login result is parsed here so its access_token is still available to
            // GetFBUserDetails, which replaces this object with the profile reply.
            _FBLoginResponse = JsonUtility.FromJson<FBLoginResponse>(result.RawResult);
            if (FB.IsLoggedIn) 
            {
                PlayerPrefs.SetString("LoggedType", "Facebook");
                PlayerPrefs.Save();
                string fbRUrl = "https://graph.facebook.com/me?access_token=" + _FBLoginResponse.access_token + "&fields=id,name,first_name,last_name,email,picture";
                StartCoroutine(GetFBUserDetails(fbRUrl));
            }
           
        }
        
        else
        {
            Debug.LogWarning("Facebook Login Empty Callback!");
        }
    }

    /// <summary>
    /// Fetches the Graph profile and replaces _FBLoginResponse with the parsed reply, then raises
    /// loginSuccess. It then copies back the access token it kept beforehand and writes that token
    /// under both "fbToken" and "fbtkn". The reply is used whatever the request's outcome. The
    /// picture download starts last because it needs picture.data.url from this reply.
    /// </summary>
    IEnumerator GetFBUserDetails(string uri)
    {
        using(UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            yield return webRequest.SendWebRequest();

            resultinfo.text = webRequest.downloadHandler.text;
            
                Debug.Log("GetFBUserDetails Response : " + webRequest.downloadHandler.text);

                string loginAccessToken = _FBLoginResponse.access_token;
                _FBLoginResponse = JsonUtility.FromJson<FBLoginResponse>(webRequest.downloadHandler.text);
                if (loginSuccess != null)
                {
                    loginSuccess(_FBLoginResponse);
                }
                _FBLoginResponse.access_token = loginAccessToken;
                print("temp token is set");
                if(!string.IsNullOrEmpty(_FBLoginResponse.access_token))
                {
                    PlayerPrefs.SetString("fbToken", loginAccessToken);
                    PlayerPrefs.SetString("fbtkn", _FBLoginResponse.access_token);
                }
                facebookToken = PlayerPrefs.GetString("fbtkn");

                
            

            PlayerPrefs.Save();
            print("Here I am setting fb token");
            UserName.text = _FBLoginResponse.name;
            StartCoroutine(GetFBUserProfilePic());
        }
    }

    IEnumerator GetFBUserProfilePic()
    {
        print("I am in GetFBUserProfilePic");

        using(UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(_FBLoginResponse.picture.data.url))
        {
            yield return webRequest.SendWebRequest();

            // Both branches hide the login and loading screens, so the user gets past them even
            // when the picture fails to load.
            if (webRequest.isNetworkError || webRequest.isHttpError) 
            {
                Debug.LogError(webRequest.error);

                LoginScreen.SetActive(false);
                LoadingScreen.SetActive(false);
            }
            else
            {
                print("I am in GetFBUserProfilePi abd not error..");
                Texture2D Playerpic = DownloadHandlerTexture.GetContent(webRequest);
                // The sprite covers the whole texture with its pivot at the centre. For example, a
                // 200x200 image gives Rect(0,0,200,200) and pivot (0.5,0.5).
                Sprite sprite = Sprite.Create(Playerpic, new Rect(0, 0, Playerpic.width, Playerpic.height), new Vector2(.5f, .5f));
                sprite.name = "ProfilePic";
                FbProfilePic.sprite = sprite;
                LoginScreen.SetActive(false);
                LoadingScreen.SetActive(false);

            }
        }
    }

    /// <summary>
    /// The SDK calls this when its own UI covers or uncovers the game. A time scale of 0 stops
    /// scaled time while the game is hidden.
    /// </summary>
    void OnHideUnity(bool isGameShown) 
    {
        if (!isGameShown) 
        {
            Time.timeScale = 0;
        } 
        else 
        {
            Time.timeScale = 2;
        }
    }

    void Update()
    {
        if (signedinusingfacebook) {
 
            if (OnFacebookLogin != null)
            {
                OnFacebookLogin();

            }
 
        }
    }
    #endregion

    void callApiToGetName()
    {
        // The callback indexes "first_name" in the result dictionary directly, so a reply without
        // that key throws there.
        FB.API("me?fields=first_name, email, friends.limit(10).fields(first_name,id)", HttpMethod.GET, APICallbackName);
        print("I am here");
    }

    void APICallbackName(IResult response)
    {
        
        UserName.text = response.ResultDictionary["first_name"].ToString();

        response.ResultDictionary["email"].ToString();
        print("response.ResultDictionary[\"first_name\"].ToString() : " + response.ResultDictionary["first_name"].ToString());

    }

    /// <summary>
    /// Any edit shows the Go button, and OnEndEdit hides it again only when the name field ends up
    /// empty.
    /// </summary>
    public void onEdit()
    {
        GoButton.SetActive(true);

    }

    public void OnEndEdit()
    {
        if(String.IsNullOrEmpty(userName.text))
        {
            GoButton.SetActive(false);

        }
    }
    
    // Google sign in
    IEnumerator GetGoogleUserProfilePic(string url)
    {
        Debug.Log("Getting profile puc");
        // Follows the same texture-to-sprite path as the Facebook picture, but a failure here only
        // logs and leaves the login and loading screens as they are.
        using(UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError) 
            {
                Debug.LogError(webRequest.error);
            }
            else
            {
                Texture2D Playerpic = DownloadHandlerTexture.GetContent(webRequest);
                Sprite sprite = Sprite.Create(Playerpic, new Rect(0, 0, Playerpic.width, Playerpic.height), new Vector2(.5f, .5f));
                sprite.name = "ProfilePic";
                print("pic name : " + sprite.name+webRequest);
                FbProfilePic.sprite = sprite;
                LoginScreen.SetActive(false);
                LoadingScreen.SetActive(false);

            }
        }
    }

    //Helper methods

   
    void AddToInformation(string str) { }

    /// <summary>
    /// Holds the parsed login result, and later the profile reply with the login token copied back
    /// into it. GetFBUserProfilePic reads its picture URL.
    /// </summary>
    public FBLoginResponse _FBLoginResponse;
    /// <summary>
    /// Static, so subscribers can attach without a reference to this instance. It is invoked with
    /// the profile reply before the token is copied back into it.
    /// </summary>
    public static Action<FBLoginResponse> loginSuccess;

    public static Action OnFacebookLogin;
    bool signedinusingfacebook = false;
    public Toggle TermAndConditionToggle;
    public Text UserName;
    public Image FbProfilePic;
    public GameObject LoadingScreen;
    public GameObject LoginScreen;
    public GameObject SettingScreen;
    public string facebookToken;
    public string webClientId = "<your client id here>";
    public string LogType;

    public Text infoText;
    public Text resultinfo;

    public GameObject GoButton;
    public InputField userName;

    public string picurl;
       
}
