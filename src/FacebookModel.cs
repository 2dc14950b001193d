/*
 * Caches the signed-in Facebook user's name, email and profile picture, and tells listeners
 * through the static OnProcessFBDetails event once both are available. Awake makes the first
 * instance the singleton and subscribes LoadFBDetails to FacebookController.OnLoadFBDetails.
 * LoadFBDetails raises the event at once if both flags are already set; otherwise it fires two
 * Graph API requests. Each handler sets its own flag and calls CheckAllDataReceived, so the event
 * fires after whichever response arrives second, in either order. A failed request leaves its flag
 * false, and the event is then not raised.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
public class FacebookModel : MonoBehaviour
{
    bool isProfilePicFetched = false, isFBDetailsFetched = false;
    public Sprite profilePic;
    public string email;
    public string flName;

    public static FacebookModel instance = null;
    public static bool fromAppInvite = false;
    public string fbAppRequestId;
    public string fbTestUserId;
    public bool isTestPlayWithFriends = false;


    public bool isAllDetailsFetched { get { return isProfilePicFetched && isFBDetailsFetched; } }
    /// <summary>
    /// Returns an empty string when no one is logged in, so the request paths below then contain no
    /// user id.
    /// </summary>
    public string userId { get { return AccessToken.CurrentAccessToken == null ? "" : AccessToken.CurrentAccessToken.UserId; } }

    public delegate void ProcessFBDetailsMethod();
    public static event ProcessFBDetailsMethod OnProcessFBDetails;

    void Awake()
    {

        // Destroy is deferred to the end of the frame, so a duplicate still subscribes below, and
        // its OnDestroy removes that subscription again.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }

        FacebookController.OnLoadFBDetails += LoadFBDetails;
    }

    void OnDestroy()
    {
        FacebookController.OnLoadFBDetails -= LoadFBDetails;
    }

    public void LoadFBDetails()
    {
        if (isAllDetailsFetched)
        {
            OnProcessFBDetails();
            return;
        }

        GetFBDetails();
    }

    public void GetFBDetails()
    {
        FB.API("/" + userId + "?fields=name,email", HttpMethod.GET, HandleUserDetailsRequest);
        // Asks for a square 128 by 128 picture; the handler reads it from result.Texture.
        FB.API("/" + userId + "/picture?type=square&height=" + 128 + "&width=" + 128, HttpMethod.GET, HandleProfilePicRequest);
    }

    private void HandleUserDetailsRequest(IResult result)
    {
        if (result != null && result.Error == null)
        {
            flName = Utils.ParseString(result.ResultDictionary, "name");
            email = Utils.ParseString(result.ResultDictionary, "email");

            isFBDetailsFetched = true;
            CheckAllDataReceived();
        }
    }

    private void HandleProfilePicRequest(IGraphResult result)
    {
        if (result != null && result.Error == null && result.Texture != null)
        {
            // The rect covers the whole texture, and the default Vector2 puts the pivot at the
            // bottom-left corner.
            Sprite sprite = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2());
            profilePic = sprite;

            isProfilePicFetched = true;
            CheckAllDataReceived();
        }
    }

    private void CheckAllDataReceived()
    {
        if (isAllDetailsFetched)
        {
            OnProcessFBDetails();
        }
    }

    /// <summary>
    /// Clears both cached values and flags, so the next LoadFBDetails call requests everything
    /// again.
    /// </summary>
    void Reset()
    {
        profilePic = null;
        email = flName = "";
        isProfilePicFetched = isFBDetailsFetched = false;
    }
}
