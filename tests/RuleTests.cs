/*
 * Each test starts the game through GameTest, clicks through its screens and waits on frames with
 * RunUntil or Run, while Api and Details talk to the game server directly. Details returns the
 * user's stored record as JSON, so balances are checked where they are saved rather than only on
 * screen. A test either changes server state between two Start calls to see how the next start
 * reacts, or changes it mid-session and waits for the client to refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The rules the game rests on: the stored login and its expiry, the server's payment status, the
// converter's limits, spending versus adding, the purchase-failed branch, and the shuffled decks.
public class RuleTests : GameTest
{
    const string Menu = "Canvas/MainMenu/";

    /// <summary>
    /// Gold and Skullybucks read the balances the server holds, so RunUntil on them waits for a
    /// request to be saved.
    /// </summary>
    int Gold(int id) => Details(id).GetProperty("goldolars").GetInt32();
    int Skullybucks(int id) => Details(id).GetProperty("skullybucks").GetInt32();

    [Fact]
    public void StoredLogin_ExpiredByAnotherDevice_ClearedAndNotRetried()
    {
        NewAccount("player");
        LogIn("player");
        // A login of the same account from another device id is what expires the login stored on
        // this one.
        Api("user_login", "username", "player", "password", "secret1", "platform_id", 1, "deviceId", "device-B");
        Start();
        RunUntil(() => Screen == "Login", "the login screen");
        Assert.False(PlayerPrefs.HasKey("isLogin"));
        // The key is gone, so this start must not retry the login: two seconds later it is still
        // on Settings.
        Start();
        Run(2f);
        Assert.Equal("Settings", Screen);
    }

    [Fact]
    public void StoredFacebookLogin_LogsInThroughFacebookOnTheNextStart()
    {
        Set("GAME_PLATFORM", "Android");
        // The fields are split on ';' into an id, a name and an email.
        Set("GAME_FB_IDENTITY", "fb42;Fay Book;fay@example.com");
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/LoginWithFacebook/Facebook");
        RunUntil(() => Screen == "MainMenu", "the main menu");
        int id = PlayerPrefs.GetInt("userid");
        Start();
        // Only the Facebook login fills profilePic, so this wait tells it apart from the stored-id
        // login.
        RunUntil(() => Screen == "MainMenu" && FacebookModel.instance.profilePic != null, "the Facebook login by itself");
        Assert.Equal(id, PlayerPrefs.GetInt("userid"));
        // The stored user id must match the first login, and platform 2 marks a Facebook login.
        Assert.Equal(2, PlayerPrefs.GetInt("platform"));
    }

    [Fact]
    public void LockCheck_FollowsTheServersPaymentStatusOnRefresh()
    {
        int id = LoggedIn();
        Click(Menu + "Play");
        Assert.True(Shown("Canvas/GameMode/PLAYER_VS_COMPUTER/Lock"));
        Api("UpdateFullVersion", "user_id", id);
        // Going back to the menu makes the client ask the server again, which sets IsFullVersion.
        Click("Canvas/GameMode/Back");
        RunUntil(() => Config.Statics.IsFullVersion, "the refresh");
        Click(Menu + "Play");
        Assert.False(Shown("Canvas/GameMode/PLAYER_VS_COMPUTER/Lock"));
        Click("Canvas/GameMode/PLAYER_VS_COMPUTER");
        RunUntil(() => Screen == "PlayerSelection", "the players screen");
        Assert.False(Shown("Canvas/LockInfoBox"));
    }

    [Fact]
    public void Converter_StepsWithinTheBalance_AndNeverConvertsMoreThanIsLeft()
    {
        // The account starts with 3500 skullybucks and no gold.
        int id = LoggedIn(3500, 0);
        Click(Menu + "Coins/Convert");
        string[] up = new string[4], down = new string[3];
        for (int i = 0; i < 4; i++) { Click("Canvas/Currency Converter/Increase"); up[i] = Text("Canvas/Currency Converter/Amount"); }
        for (int i = 0; i < 3; i++) { Click("Canvas/Currency Converter/Decrease"); down[i] = Text("Canvas/Currency Converter/Amount"); }
        // Steps are 1000, so with 3500 the fourth Increase stays at 3000, and Decrease stops at
        // 1000.
        Assert.Equal(new[] { "1000", "2000", "3000", "3000" }, up);
        Assert.Equal(new[] { "2000", "1000", "1000" }, down);
        Click("Canvas/Currency Converter/Increase");
        Click("Canvas/Currency Converter/Convert");
        // Converting 2000 gives 2 gold, leaving 3500 - 2000 = 1500.
        RunUntil(() => Gold(id) == 2, "the conversion");
        Assert.Equal(1500, Skullybucks(id));

        // the converter still offers 2000 for 2: with 1500 left, nothing converts
        Click(Menu + "Coins/Convert");
        Assert.Equal("2000", Text("Canvas/Currency Converter/Skullybucks"));
        Click("Canvas/Currency Converter/Convert");
        Run(3f);
        Assert.Equal("1500", Text(Menu + "Coins/Skullybucks"));
        Assert.Equal(1500, Skullybucks(id));
        Assert.Equal(2, Gold(id));
    }

    [Fact]
    public void Wallet_GoldSpentOnAnAvatar_GoldAddedByAPaidPurchase()
    {
        Set("GAME_PLATFORM", "Android");
        // The account starts with 2 gold, which the avatar's price uses up.
        int id = LoggedIn(0, 2);
        Click(Menu + "Characters");
        Click("Canvas/CharacterSelection/Avatars/Avatar_4");
        Click("Canvas/CharacterSelection/BuyButtons/BuyWithGold");
        // No message means the purchase was not refused on the client.
        Assert.Null(Message);
        RunUntil(() => Gold(id) == 0, "the gold to be spent");
        Assert.Equal("4", Details(id).GetProperty("purchasedAvatars").GetString());

        // From here on the store reports the purchase as paid, so Gold3 adds 3 gold and leaves
        // skullybucks at 0.
        StandInStore.AnswerPaid = true;
        Click("Canvas/CharacterSelection/Back");
        Click(Menu + "Store");
        Click("Canvas/Buy/Gold3");
        RunUntil(() => Gold(id) == 3, "the gold to be added");
        Assert.Equal(0, Skullybucks(id));
    }

    [Fact]
    public void PCPurchase_ServerUnreachable_FailureShownNothingOpened()
    {
        int id = LoggedIn(100, 0);
        // The last opened URL is kept so that the test can show no payment page opened after the
        // failure.
        string opened = Application.lastOpenedURL;
        Click(Menu + "Store");
        StopServer();
        Click("Canvas/Buy/Skullybucks4000");
        RunUntil(() => Message != null, "the failure");
        Assert.Equal("Server Error Occurred!", Message);
        Assert.Equal(opened, Application.lastOpenedURL);
        Assert.False(Shown("Canvas/Loading"));
    }

    // The master deals the decks at a game's start (CreateRandomDecks): every order of the cards is
    // about equally likely.
    [Fact]
    public void Decks_EveryOrderAboutEquallyLikely()
    {
        Start();
        // Three cards have 3 × 2 × 1 = 6 orders, which the count of 6 below checks.
        GameModel.instance.cards = new List<Config.CardType> { Config.CardType.MOVE_1_SPACE, Config.CardType.MOVE_3_SPACE, Config.CardType.MOVE_5_SPACE };
        var counts = new Dictionary<string, int>();
        for (int i = 0; i < 30000; i++)
            foreach (string deck in GameModel.instance.CreateRandomDecks().ToString().Split('~'))
                counts[deck] = counts.GetValueOrDefault(deck) + 1;
        Assert.Equal(6, counts.Count);
        // Every order must be counted between 9400 and 10600, within 600 of 10000.
        Assert.All(counts.Values, n => Assert.InRange(n, 9400, 10600));
    }
}
