/*
 * Fills the canvas of "Main" with its screens and popups: each builder hangs controls on a panel
 * made by Screen or Popup and binds them either to view components on that panel or to the
 * controllers captured by BuildControllers, so that method must already have run. Screen names are
 * the strings the rest of the code uses to show them, and Nav buttons link the screens together:
 * MainMenu leads to GameMode, which leads to PlayerSelection, ColorSelection or a friends room,
 * and Back buttons lead back. Several views receive parallel lists filled in one loop, where the
 * same index means the same item across the lists. The legacy Facebook panels and the loading
 * overlay are built with Panel, outside the screens and popups lists.
 */
using System.Collections.Generic;
using Config;
using UnityEngine;
using static SceneKit;
using UnityEngine.Purchasing;
using UnityEngine.UI;

// The screens and popups of "Main", named as the code passes them to Utils.ShowScreen / ShowPopup.
public static partial class MainScene
{
    /// <summary>
    /// Store ids of the avatars, in avatar order: their count sets how many avatar toggles,
    /// sprites, banners and buy buttons CharacterSelection gets, and index i in each of those lists
    /// belongs to avatarProducts[i].
    /// </summary>
    static readonly string[] avatarProducts =
    {
        "com.vac.lorvonex.non.europeanfemale", "com.vac.lorvonex.non.europeanmale", "com.vac.lorvonex.non.africanfemale",
        "com.vac.lorvonex.non.africanmale", "com.vac.lorvonex.non.asianfemale", "com.vac.lorvonex.non.asianmale"
    };

    /// <summary>
    /// Screens are appended to ScreenModel's list in this call order; LegacyFacebookLogin comes
    /// last and reads facebookLoginManager, which BuildControllers set.
    /// </summary>
    static void BuildScreens()
    {
        SettingsScreen();
        LoginScreens();
        MainMenuScreen();
        StoreScreens();
        LeaderboardScreen();
        GameSetupScreens();
        LegacyFacebookLogin();
    }

    #region Accounts

    static void SettingsScreen()
    {
        GameObject screen = Screen("Settings", typeof(SettingsView));
        SettingsView view = screen.GetComponent<SettingsView>();

        // child 0: the panel HideSetting closes
        Transform languages = Panel("LanguagePanel", screen.transform, typeof(ToggleGroup)).transform;
        ToggleGroup group = languages.GetComponent<ToggleGroup>();
        Label("Title", languages, "Language");
        view.languageButtons = new List<Toggle>();
        // One toggle per language from I2 Localization, named and captioned by the language;
        // languageButtons follows that order and none starts on.
        foreach (string language in I2.Loc.LocalizationManager.GetAllLanguages(true))
            view.languageButtons.Add(Tgl(language, languages, language, group));
        Btn("Done", languages, "Done", view.HideSetting);

        Transform sound = Panel("SoundPanel", screen.transform).transform;
        // Both sound toggles start on and have no group. Tgl sets isOn before the listeners are
        // added below, so building the screen calls neither OnMusicToggle nor OnSoundToggle.
        view.bgMusicButton = Tgl("Music", sound, "Music", null, true);
        view.bgMusicButton.onValueChanged.AddListener(view.OnMusicToggle);
        view.fxSoundButton = Tgl("Effects", sound, "Sound effects", null, true);
        view.fxSoundButton.onValueChanged.AddListener(view.OnSoundToggle);

        Transform buttons = Panel("Buttons", screen.transform).transform;
        // Continue carries FIRST_TIME_VIEW and leads to Login, Back leads to MainMenu, and Logout
        // has no target screen.
        Nav("Continue", buttons, "Continue", "Login", ButtonType.FIRST_TIME_VIEW);
        Nav("Back", buttons, "Back", "MainMenu");
        Nav("Logout", buttons, "Logout", null, ButtonType.LOGOUT);
    }

    static void LoginScreens()
    {
        // LoginView sits on the canvas, awake from the start: LoginController reports a refused
        // auto-login to it before the login screen has ever been shown.
        LoginView login = canvas.gameObject.AddComponent<LoginView>();
        // The Login screen holds one panel with LoginPanelView; the LoginView fields below point
        // into this panel even though LoginView itself sits on the canvas.
        Transform panel = Panel("Panel", Screen("Login").transform, typeof(LoginPanelView)).transform;
        Label("Title", panel, "Login");
        login.username = Input("username", panel);
        login.password = Input("password", panel);
        login.errorMsg = Label("errorMsg", panel, "");
        login.butNormalLogin = Btn("Login", panel, "Login");
        login.butForgotPassword = Btn("ForgotPassword", panel, "Forgot password?");
        login.butRegister = Btn("Register", panel, "Register");
        login.butGuestLogin = Btn("Guest", panel, "Play as guest");
        // The Facebook button is the only child of its own panel, and LoginView keeps that panel
        // apart from the button as loginWithFacebook.
        login.loginWithFacebook = Panel("LoginWithFacebook", panel);
        login.butFacebookLogin = Btn("Facebook", login.loginWithFacebook.transform, "Login with Facebook");
        login.butAppleLogin = Btn("Apple", panel, "Sign in with Apple");

        GameObject registration = Screen("Registration", typeof(RegisterView));
        RegisterView register = registration.GetComponent<RegisterView>();
        Label("Title", registration.transform, "Registration");
        register.firstLastName = Input("name", registration.transform);
        register.email = Input("email", registration.transform);
        register.username = Input("username", registration.transform);
        register.password = Input("password", registration.transform);
        register.confirmPassword = Input("confirmPassword", registration.transform);
        // the toggle names are the gender values sent to the server
        register.gender = Panel("gender", registration.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        // Male ("0") starts on, so one gender is selected even if the player touches neither
        // toggle.
        Tgl("0", register.gender.transform, "Male", register.gender, true);
        Tgl("1", register.gender.transform, "Female", register.gender);
        register.errorMsg = Label("errorMsg", registration.transform, "");
        // Submit is bound to register.RegisterMelsavoAccount; Back leads to Login.
        Btn("Submit", registration.transform, "Register", register.RegisterMelsavoAccount);
        Nav("Back", registration.transform, "Back", "Login");

        // RegisterSuccess and ResetPassword are message-only screens whose single button leads to
        // Login.
        GameObject success = Screen("RegisterSuccess");
        Label("Message", success.transform, "Registration successful! Please log in.");
        Nav("Login", success.transform, "Login", "Login");

        GameObject reset = Screen("ResetPassword");
        Label("Message", reset.transform, "Please write to support to reset your password.");
        Nav("Back", reset.transform, "Back", "Login");
    }

    // The legacy Facebook login manager with its own small panels (shown only by it, but for its setting screen, which it only ever hides).
    static void LegacyFacebookLogin()
    {
        FacebookLoginManager fb = facebookLoginManager;
        fb._FBLoginResponse = new FBLoginResponse(); // a [Serializable] field: Unity's scene always holds an instance
        // These panels hang off one FacebookLogin panel on the canvas and are not added to the
        // screens list that ScreenModel holds.
        Transform root = Panel("FacebookLogin", canvas).transform;
        fb.LoginScreen = Panel("LoginScreen", root);
        fb.TermAndConditionToggle = Tgl("TermsAndConditions", fb.LoginScreen.transform, "I accept the terms and conditions", null, true);
        fb.userName = Input("userName", fb.LoginScreen.transform);
        // The lambdas drop the edited text, since onEdit and OnEndEdit are called without
        // arguments.
        fb.userName.onValueChanged.AddListener(text => fb.onEdit());
        fb.userName.onEndEdit.AddListener(text => fb.OnEndEdit());
        fb.GoButton = Btn("Go", fb.LoginScreen.transform, "Go").gameObject;
        // The Go button is stored as a GameObject and starts hidden; no click is bound to it here.
        fb.GoButton.SetActive(false);
        Btn("Facebook", fb.LoginScreen.transform, "Login with Facebook", fb.LoginUsingFacebook);
        fb.SettingScreen = Panel("SettingScreen", root);
        fb.UserName = Label("UserName", fb.SettingScreen.transform, "");
        fb.FbProfilePic = Img("FbProfilePic", fb.SettingScreen.transform);
        Btn("Logout", fb.SettingScreen.transform, "Logout", fb.LogoutFacebook);
        fb.LoadingScreen = Panel("LoadingScreen", root);
        Label("Text", fb.LoadingScreen.transform, "Loading...");
        // infoText hangs on the root rather than on a sub-panel, so hiding LoginScreen or
        // LoadingScreen does not hide it.
        fb.infoText = Label("infoText", root, "");
        fb.resultinfo = Label("resultinfo", fb.LoadingScreen.transform, "");
        // Only LoginScreen and LoadingScreen are hidden; SettingScreen keeps whatever state Panel
        // gave it.
        fb.LoginScreen.SetActive(false);
        fb.LoadingScreen.SetActive(false);
    }

    #endregion

    #region Main menu, profile and store

    static void MainMenuScreen()
    {
        // MainMenuView, MainMenuController and RefreshPlayerDetailsView share the screen object,
        // so GetComponent on screen reaches each of them.
        GameObject screen = Screen("MainMenu", typeof(MainMenuView), typeof(MainMenuController), typeof(RefreshPlayerDetailsView));
        MainMenuView view = screen.GetComponent<MainMenuView>();
        Transform t = screen.transform;

        // Both balances start as the text "0" and are written by the views later.
        CoinsPanelView coins = Panel("Coins", t, typeof(CoinsPanelView)).GetComponent<CoinsPanelView>();
        coins.skullybucksText = Label("Skullybucks", coins.transform, "0");
        coins.goldDollarsText = Label("GoldDollars", coins.transform, "0");
        // shopButton and currencyConverterButton get no listener here; they are only handed to
        // CoinsPanelView.
        coins.shopButton = Btn("Shop", coins.transform, "+ Skullybucks");
        coins.currencyConverterButton = Btn("Convert", coins.transform, "Convert to gold");

        ProfileDetailsView details = Panel("ProfileDetails", t, typeof(ProfileDetailsView)).GetComponent<ProfileDetailsView>();
        details.detailsPanel = Panel("Details", details.transform);
        details.usernameText = Label("Username", details.detailsPanel.transform, "");
        details.skullybucksText = Label("Skullybucks", details.detailsPanel.transform, "");
        details.goldDollarsText = Label("GoldDollars", details.detailsPanel.transform, "");
        // The details panel starts hidden; the profile picture button is given the details view
        // and calls its own OnProfileButtonClick.
        details.detailsPanel.SetActive(false);
        // A captionless button with ProfilePicView added; its listener is attached by hand once
        // the component can be fetched.
        Button picture = Btn("ProfilePic", t, null, null, typeof(ProfilePicView));
        ProfilePicView pic = picture.GetComponent<ProfilePicView>();
        pic.profileDetailsView = details;
        picture.onClick.AddListener(pic.OnProfileButtonClick);

        Nav("Play", t, "Play", "GameMode");
        Btn("Settings", t, "Settings", view.SettingsButtonClicked);
        // These three buttons call the controllers on the StoreManager object captured in
        // BuildControllers; if they were still null, building the method-group delegates here
        // would throw.
        Btn("Leaderboard", t, "Leaderboard", leaderboard.ShowLeaderboardScreen);
        Btn("Store", t, "Store", buyScreen.ShowBuyScreen);
        Btn("Characters", t, "Characters", buyScreen.showCharacterSelection);
        // Instruction and OpenUrl are added to the buttons themselves, and their handlers are
        // attached only after each component is fetched.
        Button instructions = Btn("Instructions", t, "How to play", null, typeof(Instruction));
        instructions.onClick.AddListener(instructions.GetComponent<Instruction>().showInstruction);
        Button website = Btn("Website", t, "Website", null, typeof(OpenUrl));
        website.GetComponent<OpenUrl>().url = Statics.baseURL;
        website.onClick.AddListener(website.GetComponent<OpenUrl>().OnOpenURL);
        // fbShare and the refresh button are only handed to their views; no listener is attached
        // here.
        view.fbShare = Btn("FacebookShare", t, "Share on Facebook");
        screen.GetComponent<RefreshPlayerDetailsView>().refreshButton = Btn("Refresh", t, "Refresh");
        Nav("Logout", t, "Logout", null, ButtonType.LOGOUT);

        // The instruction text is a child of the ScrollRect, and ResetScrollUI on the screen is
        // given that ScrollRect.
        GameObject instruction = Screen("Instruction", typeof(ResetScrollUI));
        ScrollRect scroll = SceneKit.Node("Scroll", instruction.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        instruction.GetComponent<ResetScrollUI>().scrollRect = scroll;
        Label("Text", scroll.transform, "Roll the dice and run your piece round the bases 1 to 12. At base 12 you turn KILLER: "
            + "run back to base 1 to win. Collect skullybucks, buy bases, attack, and mind the jail.");
        Nav("Back", instruction.transform, "Back", "MainMenu");
    }

    static void StoreScreens()
    {
        GameObject buy = Screen("Buy");
        Label("Title", buy.transform, "Store");
        // type numbers every product in build order: the skullybucks packs get 1 to 4, the gold
        // packs 5 to 8, the full version 9, and the avatar buy buttons further down continue at 10
        // to 15.
        int type = 1;
        foreach (int n in new[] { 1000, 4000, 8000, 12000 })
            Product("Skullybucks" + n, buy.transform, n + " skullybucks", "com.vac.lorvonex." + n + (n == 1000 ? "skullybuck" : "skullybucks"), type++);
        for (int n = 1; n <= 4; n++)
            Product("Gold" + n, buy.transform, n + " gold dollar" + (n > 1 ? "s" : ""), "com.vac.lorvonex." + n + (n == 1 ? "goldollars" : "goldollar"), type++);
        Product("FullVersion", buy.transform, "Full version", "com.vac.lorvonex.fullversion", type++);
        Label("PCCheckout", buy.transform, "On a computer, purchases open the web checkout.").gameObject.AddComponent<CheckUIOnOff>();
        // The store also links straight to CharacterSelection besides leading back to MainMenu.
        Nav("Characters", buy.transform, "Characters", "CharacterSelection");
        Nav("Back", buy.transform, "Back", "MainMenu");

        GameObject characters = Screen("CharacterSelection", typeof(CharacterSelectionView));
        CharacterSelectionView view = characters.GetComponent<CharacterSelectionView>();
        Transform t = characters.transform;
        view.previewArmorContainer = Img("PreviewArmor", t);
        view.previewFaceContainer = Img("PreviewFace", t);
        // Two sprites in a fixed order: index 0 is Select, index 1 is Deselect.
        view.selectDeselectUI = new List<Sprite> { Blank("Select"), Blank("Deselect") };
        view.armorList = new List<Sprite>();
        view.armorBtsList = new List<Toggle>();
        ToggleGroup armors = Panel("Armors", t, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        // Three armors: armorList[i] is the blank sprite that goes with toggle armorBtsList[i],
        // and all three toggles share one group.
        for (int i = 0; i < 3; i++)
        {
            view.armorList.Add(Blank("Armor_" + i));
            view.armorBtsList.Add(Tgl("Armor_" + i, armors.transform, "Armor " + (i + 1), armors));
        }
        view.avtarList = new List<Sprite>();
        view.avtarBtsList = new List<Toggle>();
        view.purchasedBanner = new List<GameObject>();
        ToggleGroup avatars = Panel("Avatars", t, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        // Six avatars, one per store id: avtarList, avtarBtsList and purchasedBanner each gain
        // entry i in the same pass, and each Purchased label is a child of its own toggle.
        for (int i = 0; i < avatarProducts.Length; i++)
        {
            view.avtarList.Add(Blank("Avatar_" + i));
            Toggle avatar = Tgl("Avatar_" + i, avatars.transform, "Avatar " + (i + 1), avatars);
            view.avtarBtsList.Add(avatar);
            view.purchasedBanner.Add(Label("Purchased", avatar.transform, "Purchased").gameObject);
        }
        view.buyBtnsGroup = Panel("BuyButtons", t);
        // GD2Btn and the six IAP buttons share the BuyButtons panel that the view holds as
        // buyBtnsGroup.
        view.GD2Btn = Btn("BuyWithGold", view.buyBtnsGroup.transform, "Buy for 2 gold dollars");
        view.IAPButtons = new List<GameObject>();
        // IAPButtons[i] sells avatarProducts[i], keeping the index link with the avatar lists;
        // type carries on from 10.
        for (int i = 0; i < avatarProducts.Length; i++)
            view.IAPButtons.Add(Product("BuyAvatar_" + i, view.buyBtnsGroup.transform, "Buy avatar " + (i + 1), avatarProducts[i], type++).gameObject);
        view.useBtn = Btn("Use", t, "Use");
        view.useDefaultBtn = Btn("UseDefault", t, "Use default");
        Nav("Back", t, "Back", "MainMenu");

        // The screen name contains a space and must be passed exactly so, case included.
        GameObject converter = Screen("Currency Converter", typeof(CurrencyConverterView));
        CurrencyConverterView cv = converter.GetComponent<CurrencyConverterView>();
        // The title only states the rate; nothing built here computes it.
        Label("Title", converter.transform, "Convert 1000 skullybucks to 1 gold dollar");
        cv.increaseDecreaseAmtText = Tmp("Amount", converter.transform, "0");
        // Both buttons call one view method, told the direction by a bool: true for +, false for
        // -.
        Btn("Increase", converter.transform, "+", () => cv.IncreaseDecreaseBtnClicked(true));
        Btn("Decrease", converter.transform, "-", () => cv.IncreaseDecreaseBtnClicked(false));
        cv.totalMelsavoConvertedText = Tmp("Skullybucks", converter.transform, "0");
        cv.totalGolddollarsConvetedText = Tmp("GoldDollars", converter.transform, "0");
        Btn("Convert", converter.transform, "Convert", cv.ConvertClicked);
        Nav("Back", converter.transform, "Back", "MainMenu");
    }

    // A codeless IAP button whose purchase events go to the StoreManager, as set in the Inspector.
    static IAPButton Product(string name, Transform parent, string caption, string productId, int productType)
    {
        // Purchase events are bound to storeManager in code, so Product works only after
        // BuildControllers has set it.
        IAPButton iap = Btn(name, parent, caption, null, typeof(IAPButton)).GetComponent<IAPButton>();
        iap.productId = productId;
        iap.productType = productType;
        iap.onPurchaseComplete.AddListener(storeManager.OnPurchaseComplete);
        iap.onPurchaseFailed.AddListener(storeManager.OnPurchaseFailed);
        return iap;
    }

    static void LeaderboardScreen()
    {
        // Named "leaderBoard game" with this exact casing and space.
        GameObject screen = Screen("leaderBoard game", typeof(ResetScrollUI));
        Label("Title", screen.transform, "Leaderboard");
        Btn("AllTime", screen.transform, "All time", leaderboard.GetAlltimeData);
        // Both buttons call the LeaderboardController captured in BuildControllers, one for
        // all-time data and one for daily data.
        Btn("Daily", screen.transform, "Daily", leaderboard.dailytimeData);
        ScrollRect scroll = SceneKit.Node("Scroll", screen.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        // ContentLeaderboard becomes the ScrollRect's content, so it is the RectTransform the
        // scroll view moves.
        scroll.content = Panel("ContentLeaderboard", scroll.transform).GetComponent<RectTransform>();
        screen.GetComponent<ResetScrollUI>().scrollRect = scroll;
        Nav("Back", screen.transform, "Back", "MainMenu");
    }

    #endregion

    #region Game setup and waiting room

    static void GameSetupScreens()
    {
        // Each mode button carries its mode and its next screen: the two plain friends modes go to
        // FriendsRoom, the friends team mode to TeamFriendsRoom, team vs team straight to
        // ColorSelection, and the rest to PlayerSelection; true marks a mode as locked.
        GameObject modes = Screen("GameMode");
        Label("Title", modes.transform, "Choose a game mode");
        Mode(modes.transform, GameMode.VS_COMPUTER, "Play vs computer", "PlayerSelection", false);
        Mode(modes.transform, GameMode.PLAYER_VS_COMPUTER, "Players vs computer", "PlayerSelection", true);
        Mode(modes.transform, GameMode.COMPUTER_VS_COMPUTER, "Computer vs computer", "PlayerSelection", true);
        Mode(modes.transform, GameMode.ONLINE_MULTIPLAYER, "Online multiplayer", "PlayerSelection", false);
        Mode(modes.transform, GameMode.TEAM_VS_TEAM, "Team vs team", "ColorSelection", true);
        Mode(modes.transform, GameMode.PLAY_WITH_FRIENDS_NORMAL, "Play with friends", "FriendsRoom", false);
        Mode(modes.transform, GameMode.PLAY_WITH_FRIENDS_FAMILY, "Play with family", "FriendsRoom", true);
        Mode(modes.transform, GameMode.PLAY_WITH_FRIENDS_TEAM, "Friends team vs team", "TeamFriendsRoom", true);
        Nav("Back", modes.transform, "Back", "MainMenu");

        // toggle names are parsed: a number of players, or "global" (four, starting with those present)
        GameObject players = Screen("PlayerSelection", typeof(PlayerSelectionView));
        PlayerSelectionView pv = players.GetComponent<PlayerSelectionView>();
        Label("Title", players.transform, "Number of players");
        pv.tglNoOfPlayers = Panel("Players", players.transform, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        // Two players start selected.
        Tgl("2", pv.tglNoOfPlayers.transform, "2 players", pv.tglNoOfPlayers, true);
        Tgl("3", pv.tglNoOfPlayers.transform, "3 players", pv.tglNoOfPlayers);
        Tgl("4", pv.tglNoOfPlayers.transform, "4 players", pv.tglNoOfPlayers);
        Tgl("global", pv.tglNoOfPlayers.transform, "Global", pv.tglNoOfPlayers);
        // PlayerSelection always leads on to ColorSelection.
        pv.nextScreen = "ColorSelection";
        Btn("Next", players.transform, "Next", pv.NextButtonClicked);
        Nav("Back", players.transform, "Back", "GameMode");

        GameObject colors = Screen("ColorSelection");
        Label("Title", colors.transform, "Choose your colour");
        ColorToggles(colors.transform);
        // ColorSelection joins without a room code, with the caption "Play".
        Join(colors.transform, "Play", false);
        Nav("Back", colors.transform, "Back", "GameMode");

        // Create leads to PlayerSelection in the normal friends room and straight to
        // ColorSelection in the team one.
        FriendsRoom("FriendsRoom", "PlayerSelection");
        FriendsRoom("TeamFriendsRoom", "ColorSelection");

        WaitingRoom();
    }

    static void Mode(Transform parent, GameMode mode, string caption, string nextScreen, bool locked)
    {
        // The button is named after the enum value, for example VS_COMPUTER.
        GameModeView view = Btn(mode.ToString(), parent, caption, null, typeof(GameModeView)).GetComponent<GameModeView>();
        view.gameMode = mode;
        view.nextScreen = nextScreen;
        view.backScreen = "MainMenu";
        view.modeIcon = Img("Icon", view.transform);
        // Only locked modes get a lock label; for the others lockIcon is left unassigned.
        if (locked)
            view.lockIcon = Label("Lock", view.transform, "locked").gameObject;
    }

    // toggles named after the colours (Statics.GetColor parses the name)
    static void ColorToggles(Transform parent)
    {
        ColorSelectionView view = Panel("Colors", parent, typeof(ToggleGroup), typeof(ColorSelectionView)).GetComponent<ColorSelectionView>();
        ToggleGroup group = view.GetComponent<ToggleGroup>();
        view.colorToggles = new List<Toggle>();
        // One toggle per colour from Statics.GetColorsList, named by the enum and captioned in
        // lower case (RED gives "red"); RED starts on. Each call makes its own group, so every
        // screen keeps its own colour choice.
        foreach (PlayerColor color in Statics.GetColorsList())
            view.colorToggles.Add(Tgl(color.ToString(), view.transform, color.ToString().ToLower(), group, color == PlayerColor.RED));
    }

    static JoinRoomView Join(Transform parent, string caption, bool withCode)
    {
        JoinRoomView join = Panel("Join", parent, typeof(JoinRoomView)).GetComponent<JoinRoomView>();
        // The room code field exists only when withCode is true; otherwise roomCodeInput stays
        // unassigned.
        if (withCode)
            join.roomCodeInput = Input("RoomCode", join.transform);
        join.joinButton = Btn("Button", join.transform, caption);
        return join;
    }

    // A friends room: create one (PlayWithFriendsView marks the next room as created by this player
    // when the screen opens) or join one by its code with a colour of your own.
    static void FriendsRoom(string name, string createScreen)
    {
        GameObject screen = Screen(name, typeof(PlayWithFriendsView));
        Label("Title", screen.transform, "Play with friends");
        Nav("Create", screen.transform, "Create a room", createScreen);
        Label("JoinTitle", screen.transform, "Or join a room with its code");
        ColorToggles(screen.transform);
        Join(screen.transform, "Join", true);
        Nav("Back", screen.transform, "Back", "GameMode");
    }

    static void WaitingRoom()
    {
        // Both components sit on the canvas, like LoginView; the screen name is read from the
        // newly added WaitingView, so it is whatever value that field starts with.
        WaitingView view = canvas.gameObject.AddComponent<WaitingView>();
        WaitingModel model = canvas.gameObject.AddComponent<WaitingModel>();
        GameObject screen = Screen(view.waitingScreenName);
        view.searchText = Label("SearchText", screen.transform, "");
        // Four panels in a fixed order, two, three and four players and then teams; Seats leaves
        // each one hidden.
        model.playerPanels = new List<GameObject>
        {
            Seats("Players2", screen.transform, NoOfPlayers.TWO, GameType.VS_PLAYER, "Player 1", "Player 2"),
            Seats("Players3", screen.transform, NoOfPlayers.THREE, GameType.VS_PLAYER, "Player 1", "Player 2", "Player 3"),
            Seats("Players4", screen.transform, NoOfPlayers.FOUR, GameType.VS_PLAYER, "Player 1", "Player 2", "Player 3", "Player 4"),
            // team seats follow the colours: RED, ORANGE (team 1), GREEN, BLUE (team 2)
            Seats("Teams", screen.transform, NoOfPlayers.FOUR, GameType.VS_TEAM, "RED", "ORANGE", "GREEN", "BLUE")
        };
        // Both lists start empty.
        model.currentPanelPlayerObjs = new List<GameObject>();
        model.playersOccupiedInCurrentPanel = new List<GameObject>();
        // Leave has no target screen; LEAVE_ROOM carries the action.
        Nav("Leave", screen.transform, "Leave", null, ButtonType.LEAVE_ROOM);
    }

    static GameObject Seats(string name, Transform parent, NoOfPlayers players, GameType type, params string[] seats)
    {
        GameObject panel = Panel(name, parent, typeof(WaitingPanelView));
        WaitingPanelView pv = panel.GetComponent<WaitingPanelView>();
        pv.noOfPlayers = players;
        pv.type = type;
        foreach (string seat in seats)
        {
            // Seat objects are named without spaces, so "Player 2" becomes "Player2" and the team
            // seats keep their colour names; each seat shows "Waiting..." at first.
            WaitingPlayerView player = Panel(seat.Replace(" ", ""), panel.transform, typeof(WaitingPlayerView)).GetComponent<WaitingPlayerView>();
            player.playerName = Label("Name", player.transform, "Waiting...");
        }
        panel.SetActive(false);
        return panel;
    }

    #endregion

    #region Popups

    static void BuildPopups()
    {
        // The lock notice is the only popup built here; its Close button passes its own popup name
        // along with CLOSE_POPUP.
        GameObject lockInfo = Popup("LockInfoBox");
        Label("Message", lockInfo.transform, "This game mode comes with the full version. Buy it in the store.");
        Nav("Close", lockInfo.transform, "Close", "LockInfoBox", ButtonType.CLOSE_POPUP);

        // the loading overlay (Utils.ShowLoading), drawn over everything
        GameObject loading = Panel("Loading", canvas, typeof(Image), typeof(IgnoreUiRaycastWhenInactive));
        TMPro.TextMeshProUGUI text = Tmp("Text", loading.transform, "Loading");
        // LoadingDotEffect gets the same base text the label starts with.
        LoadingDotEffect dots = text.gameObject.AddComponent<LoadingDotEffect>();
        dots.displayText = "Loading";
        // Built with Panel rather than Popup, so it stays outside the popups list; it starts
        // hidden and is reached through utils.loadingPanel, which needs utils from
        // BuildControllers.
        loading.SetActive(false);
        utils.loadingPanel = loading;
    }

    #endregion
}
