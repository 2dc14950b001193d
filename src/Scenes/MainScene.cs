using System.Collections.Generic;
using Config;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

// The scene "Main", built in code in its plainest working form: the persistent controllers and models
// ("GameManager"), the menus and their screens and popups ("Canvas"), and the prefabs the code
// instantiates (kept inactive under "Prefabs"). Art is blank; sounds are named clips with a length.
public static partial class MainScene
{
    static Transform canvas;
    static Utils utils;
    static List<GameObject> screens, popups;
    static StoreManager storeManager;
    static LeaderboardController leaderboard;
    static BuyScreenController buyScreen;
    static CurrencyConverterController currencyConverter;
    static FacebookLoginManager facebookLoginManager;

    public static void Build()
    {
        screens = new List<GameObject>();
        popups = new List<GameObject>();

        GameObject prefabs = Root("Prefabs");
        GameObject manager = Root("GameManager");
        GameObject ui = Root("Canvas");
        canvas = ui.transform;

        BuildControllers(manager.transform, prefabs.transform);
        BuildScreens();
        BuildPopups();

        manager.SetActive(true);
        ui.SetActive(true);
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    #region Controllers

    static void BuildControllers(Transform root, Transform prefabs)
    {
        root.gameObject.AddComponent<DoNotDestroy>();

        GameObject utilsObj = SceneKit.Node("Utils", root, typeof(Utils), typeof(PlayerPrefsController), typeof(ScreenModel),
            typeof(ScreenController), typeof(InOutAnimationController), typeof(LanguageManager));
        utils = utilsObj.GetComponent<Utils>();
        utils.messageBoxPrefab = MessageBoxPrefab(prefabs);
        utils.statusMessagePrefab = StatusMessagePrefab(prefabs);
        utils.popupParent = canvas;
        utils.defaultProfilePic = Blank("DefaultProfilePic");
        ScreenModel screenModel = utilsObj.GetComponent<ScreenModel>();
        screenModel.screens = screens;
        screenModel.popups = popups;

        SoundController sound = SceneKit.Node("SoundController", root, typeof(SoundController)).GetComponent<SoundController>();
        sound.bgMusicSource = SceneKit.Child<AudioSource>("BGMusic", sound.transform);
        sound.bgMusicSource.clip = AudioClip.Create("BGMusic", 120f);
        sound.fxSource = SceneKit.Child<AudioSource>("FX", sound.transform);
        sound.soundClips = new List<AudioClip>
        {
            AudioClip.Create("ButtonClick", 0.2f), AudioClip.Create("Appearance", 1f), AudioClip.Create("BaseRunnerToKiller", 2f),
            AudioClip.Create("BaserunnerSlideMovement", 0.8f), AudioClip.Create("CoinCollect", 0.6f), AudioClip.Create("DiceRoll", 1.5f),
            AudioClip.Create("KilsBaserunner", 1.5f)
        };

        GameObject photon = SceneKit.Node("PhotonController", root, typeof(PhotonView), typeof(PhotonModel), typeof(PhotonController),
            typeof(RoomController), typeof(AIPlayerController), typeof(ReconnectController), typeof(ScoreHelper),
            typeof(LorvoNex.UtilityScripts.RoomCountdownTimer), typeof(Photon.Pun.UtilityScripts.RoomAckTimer), typeof(PhotonRPCController));
        photon.GetComponent<PhotonView>().ViewID = 1;

        GameModel gameModel = SceneKit.Node("GameController", root, typeof(GameModel), typeof(GameController)).GetComponent<GameModel>();
        gameModel.cards = BoardLayout.Cards();

        // before the login controller, so the profile is filled before the main menu it opens asks for the coins
        SceneKit.Node("UserProfileController", root, typeof(UserProfileModel), typeof(UserProfileController));
        SceneKit.Node("LoginController", root, typeof(LoginModel), typeof(LoginController), typeof(RegisterController), typeof(SessionManager),
            typeof(FacebookModel), typeof(FacebookController), typeof(AppleController));

        GameObject store = SceneKit.Node("StoreManager", root, typeof(IAPListener), typeof(StoreManager), typeof(FullVersionController),
            typeof(BuyScreenController), typeof(CurrencyConverterController), typeof(LeaderboardController));
        storeManager = store.GetComponent<StoreManager>();
        storeManager.iapListener = store.GetComponent<IAPListener>();
        buyScreen = store.GetComponent<BuyScreenController>();
        currencyConverter = store.GetComponent<CurrencyConverterController>();
        leaderboard = store.GetComponent<LeaderboardController>();
        leaderboard.itemdetails = LeaderboardRowPrefab(prefabs);

        facebookLoginManager = SceneKit.Node("FacebookLoginManager", root, typeof(FacebookLoginManager)).GetComponent<FacebookLoginManager>();
    }

    #endregion

    #region Prefabs

    static GameObject MessageBoxPrefab(Transform prefabs)
    {
        GameObject box = SceneKit.Node("MessageBox", prefabs, typeof(RectTransform), typeof(Image), typeof(MessageBox));
        MessageBox mb = box.GetComponent<MessageBox>();
        mb.message = Label("message", box.transform, "");
        mb.msgLocalize = mb.message.gameObject.AddComponent<I2.Loc.Localize>();
        mb.ok = Btn("ok", box.transform, "OK");
        mb.cancel = Btn("cancel", box.transform, "Cancel");
        Call(box, mb.ok, mb, "OkButtonClicked");
        Call(box, mb.cancel, mb, "CancelButtonClicked");
        return box;
    }

    static void Call(GameObject holder, Button button, MonoBehaviour target, string method)
    {
        InspectorCall call = holder.AddComponent<InspectorCall>();
        call.button = button;
        call.target = target;
        call.method = method;
    }

    static GameObject StatusMessagePrefab(Transform prefabs)
    {
        GameObject status = SceneKit.Node("StatusMessage", prefabs, typeof(RectTransform), typeof(Image));
        Label("Text", status.transform, "");
        return status;
    }

    static GameObject LeaderboardRowPrefab(Transform prefabs)
    {
        GameObject row = SceneKit.Node("LeaderboardRow", prefabs, typeof(RectTransform), typeof(leaderboardref));
        leaderboardref r = row.GetComponent<leaderboardref>();
        r.index = Tmp("index", row.transform, "");
        r.name = Tmp("name", row.transform, "");
        r.totalwins = Tmp("totalwins", row.transform, "");
        return row;
    }

    #endregion

    #region UI helpers

    static GameObject Screen(string name, params System.Type[] components)
    {
        GameObject go = Panel(name, canvas, components);
        go.SetActive(false);
        screens.Add(go);
        return go;
    }

    static GameObject Popup(string name, params System.Type[] components)
    {
        GameObject go = Panel(name, canvas, components);
        go.SetActive(false);
        popups.Add(go);
        return go;
    }

    static GameObject Panel(string name, Transform parent, params System.Type[] components)
    {
        GameObject go = SceneKit.Node(name, parent, typeof(RectTransform));
        foreach (System.Type t in components)
            go.AddComponent(t);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = SceneKit.Node(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static TextMeshProUGUI Tmp(string name, Transform parent, string text)
    {
        TextMeshProUGUI t = SceneKit.Node(name, parent, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, string caption, UnityAction onClick = null, params System.Type[] components)
    {
        GameObject go = SceneKit.Node(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        foreach (System.Type t in components)
            go.AddComponent(t);
        if (caption != null)
            Label("Text", go.transform, caption);
        Button b = go.GetComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        return b;
    }

    // A button that goes to a screen, closes a popup, logs out or leaves the room (BackButtonView).
    static BackButtonView Nav(string name, Transform parent, string caption, string screenName, ButtonType type = ButtonType.NORMAL)
    {
        BackButtonView view = Btn(name, parent, caption, null, typeof(BackButtonView)).GetComponent<BackButtonView>();
        view.buttonType = type;
        view.screenName = screenName;
        return view;
    }

    static Toggle Tgl(string name, Transform parent, string caption, ToggleGroup group, bool on = false)
    {
        GameObject go = SceneKit.Node(name, parent, typeof(RectTransform), typeof(Image), typeof(Toggle));
        Label("Label", go.transform, caption);
        Toggle t = go.GetComponent<Toggle>();
        t.group = group;
        t.isOn = on;
        return t;
    }

    static InputField Input(string name, Transform parent)
    {
        return SceneKit.Node(name, parent, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
    }

    static Image Img(string name, Transform parent)
    {
        Image image = SceneKit.Node(name, parent, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        image.sprite = Blank(name);
        return image;
    }

    static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    #endregion
}
