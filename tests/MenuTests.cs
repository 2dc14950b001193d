/*
 * Exercises the main menu after a login: coins and profile, currency converter, store purchases on
 * Android and PC, mode locks, characters, leaderboard, settings, share and links. Each test seeds
 * the server with NewAccount or Api, logs in through the UI, clicks by path, and checks both the
 * shown text and the server's record from GetPlayerDetails, polling it where the game saves in the
 * background. Wallet amounts are chosen so each conversion or purchase shows as an exact change,
 * or as no change at all when it must fail.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Profile, store and menu after a login, through the main menu's screens.
public class MenuTests : GameTest
{
    /// <summary>
    /// Path prefix of the main menu's objects.
    /// </summary>
    const string Menu = "Canvas/MainMenu/";

    /// <summary>
    /// Polls GetPlayerDetails each frame until both skullybucks and goldolars match; the failure
    /// text names the wanted pair, such as "500/1".
    /// </summary>
    void WaitForServer(int id, int skullybucks, int gold) =>
        RunUntil(() => Details(id).GetProperty("skullybucks").GetInt32() == skullybucks && Details(id).GetProperty("goldolars").GetInt32() == gold,
            "the server to hold " + skullybucks + "/" + gold);

    /// <summary>
    /// Reads each row's leaderboardref in child order; "name" gives the name text, any other column
    /// gives "index:totalwins", such as "1:2" for a top row with two wins.
    /// </summary>
    string[] Rows(string column) => Enumerable.Range(0, Find("Canvas/leaderBoard game/Scroll/ContentLeaderboard").childCount)
        .Select(i => Find("Canvas/leaderBoard game/Scroll/ContentLeaderboard").GetChild(i).GetComponent<leaderboardref>())
        .Select(r => column == "name" ? r.name.text : r.index.text + ":" + r.totalwins.text).ToArray();

    [Fact]
    public void CoinsPanelAndProfile_ShowHideAndRefresh()
    {
        int id = LoggedIn(1500, 2);
        Assert.Equal("1500", Text(Menu + "Coins/Skullybucks"));
        Assert.Equal("2", Text(Menu + "Coins/GoldDollars"));
        // The first click opens the profile details and the second closes them again.
        Click(Menu + "ProfilePic");
        Assert.Equal("1500", Text(Menu + "ProfileDetails/Details/Skullybucks"));
        Click(Menu + "ProfilePic");
        Assert.False(Shown(Menu + "ProfileDetails/Details"));

        // The wallet changes on the server only; Refresh must bring it into UserProfileModel
        // before the profile is reopened.
        Api("saveUserData", "user_id", id, "skullybucks", 4000, "golddollars", 5);
        Click(Menu + "Refresh");
        RunUntil(() => UserProfileModel.instance.skullybucks == 4000, "the refresh");
        Click(Menu + "ProfilePic");
        Assert.Equal("4000", Text(Menu + "ProfileDetails/Details/Skullybucks"));
        Assert.Equal("5", Text(Menu + "ProfileDetails/Details/GoldDollars"));
    }

    [Fact]
    public void CurrencyConverter_Converts1000SkullybucksTo1Gold()
    {
        int id = LoggedIn(1500, 0);
        Click(Menu + "Coins/Convert");
        Assert.Equal("Currency Converter", Screen);
        // From 1500 skullybucks two Increase clicks show 1000 and 1 gold; after Convert the server
        // must hold 1500 - 1000 = 500 and 0 + 1 = 1.
        Click("Canvas/Currency Converter/Increase");
        Click("Canvas/Currency Converter/Increase");
        Assert.Equal("1000", Text("Canvas/Currency Converter/Skullybucks"));
        Assert.Equal("1", Text("Canvas/Currency Converter/GoldDollars"));
        Click("Canvas/Currency Converter/Convert");
        Assert.Equal("MainMenu", Screen);
        WaitForServer(id, 500, 1);
        Assert.Equal("500", Text(Menu + "Coins/Skullybucks"));
        Assert.Equal("1", Text(Menu + "Coins/GoldDollars"));
    }

    [Fact]
    public void CurrencyConverter_TooFewSkullybucks_NothingConverts()
    {
        // With 900 skullybucks one Increase leaves the amount at 0, and after three seconds
        // neither the menu nor the server has changed.
        int id = LoggedIn(900, 0);
        Click(Menu + "Coins/Convert");
        Click("Canvas/Currency Converter/Increase");
        Assert.Equal("0", Text("Canvas/Currency Converter/Amount"));
        Click("Canvas/Currency Converter/Convert");
        Run(3f);
        Assert.Equal("900", Text(Menu + "Coins/Skullybucks"));
        Assert.Equal(900, Details(id).GetProperty("skullybucks").GetInt32());
    }

    [Fact]
    public void Store_UnpaidPurchases_FailureShownNothingCredited()
    {
        // On Android the in-app store answers; AnswerPaid is false from the harness constructor,
        // so each product must end with "PaymentDeclined".
        Set("GAME_PLATFORM", "Android");
        int id = LoggedIn(100, 1);
        Click(Menu + "Store");
        Assert.Equal("Buy", Screen);
        foreach (string product in new[] { "Skullybucks1000", "Gold1", "FullVersion" })
        {
            Click("Canvas/Buy/" + product);
            RunUntil(() => Message != null, "the store's answer");
            Assert.Equal("PaymentDeclined", Message);
            Ok();
        }
        // The avatar bought from the Characters page must fail as well; its message is only
        // dismissed, not checked.
        Click("Canvas/Buy/Characters");
        Click("Canvas/CharacterSelection/BuyButtons/BuyAvatar_0");
        RunUntil(() => Message != null, "the store's answer");
        Ok();
        Click("Canvas/CharacterSelection/Back");
        Assert.Equal("100", Text(Menu + "Coins/Skullybucks"));
        Assert.Equal("1", Text(Menu + "Coins/GoldDollars"));
        Assert.False(Config.Statics.IsFullVersion);
        // The server must still hold 100 and 1, payment status "false" and no purchased avatars.
        JsonAssert(id, 100, 1, "false", "");
    }

    /// <summary>
    /// Payment status and purchased avatars are compared as the strings the server returns.
    /// </summary>
    void JsonAssert(int id, int skullybucks, int gold, string paid, string avatars)
    {
        var user = Details(id);
        Assert.Equal(skullybucks, user.GetProperty("skullybucks").GetInt32());
        Assert.Equal(gold, user.GetProperty("goldolars").GetInt32());
        Assert.Equal(paid, user.GetProperty("user_payment_status").GetString());
        Assert.Equal(avatars, user.GetProperty("purchasedAvatars").GetString());
    }

    [Fact]
    public void Store_OnPC_OpensTheCheckoutFromGenerateUrl()
    {
        // With no GAME_PLATFORM set the store takes the other path: Gold2 must open a checkout on
        // the harness's server built from the user id and ptype 6.
        int id = LoggedIn(100, 0);
        Click(Menu + "Store");
        Click("Canvas/Buy/Gold2");
        string checkout = url + "checkout?uid=" + id + "&ptype=6";
        RunUntil(() => Application.lastOpenedURL == checkout, "the checkout to open");
        // Another second with no message and an unchanged server record shows opening the checkout
        // credits nothing by itself.
        Run(1f);
        Assert.Null(Message);
        JsonAssert(id, 100, 0, "false", "");
    }

    [Fact]
    public void FullVersion_WhenTheTestMakesTheStorePay_UnlocksModes()
    {
        Set("GAME_PLATFORM", "Android");
        // AnswerPaid is set before the login so the store answers this purchase as paid; the
        // harness resets it on Dispose.
        StandInStore.AnswerPaid = true;
        int id = LoggedIn();
        Click(Menu + "Store");
        Click("Canvas/Buy/FullVersion");
        RunUntil(() => Message != null, "the purchase");
        Assert.Equal("Full Version purchased successfully!", Message);
        Ok();
        Assert.Equal("MainMenu", Screen);
        Assert.Equal("true", Details(id).GetProperty("user_payment_status").GetString());
        Click(Menu + "Play");
        // After the purchase the lock on TEAM_VS_TEAM is hidden and the mode leads to its colour
        // selection.
        Assert.False(Shown("Canvas/GameMode/TEAM_VS_TEAM/Lock"));
        Click("Canvas/GameMode/TEAM_VS_TEAM");
        RunUntil(() => Screen == "ColorSelection", "the team colours");
    }

    [Fact]
    public void GameMode_LockedModeShowsLockInfoBox()
    {
        LoggedIn();
        Click(Menu + "Play");
        // Without the full version the lock shows, the click opens LockInfoBox and the screen
        // stays GameMode, while VS_COMPUTER still works.
        Assert.True(Shown("Canvas/GameMode/TEAM_VS_TEAM/Lock"));
        Click("Canvas/GameMode/TEAM_VS_TEAM");
        RunUntil(() => Shown("Canvas/LockInfoBox"), "the lock info");
        Assert.Equal("GameMode", Screen);
        Click("Canvas/LockInfoBox/Close");
        Click("Canvas/GameMode/VS_COMPUTER");
        RunUntil(() => Screen == "PlayerSelection", "the players screen");
    }

    [Fact]
    public void CharacterSelection_BuyWithGold_UseIt_ThenDefault()
    {
        // With 3 gold, buying Avatar_2 must leave 1 on the server and "2" in purchasedAvatars.
        int id = LoggedIn(0, 3);
        Click(Menu + "Characters");
        Click("Canvas/CharacterSelection/Avatars/Avatar_2");
        Click("Canvas/CharacterSelection/BuyButtons/BuyWithGold");
        RunUntil(() => Details(id).GetProperty("goldolars").GetInt32() == 1, "the gold to be spent");
        Assert.Equal("2", Details(id).GetProperty("purchasedAvatars").GetString());
        // One second lets the Purchased marker appear before Use is clicked.
        Run(1f);
        Assert.True(Shown("Canvas/CharacterSelection/Avatars/Avatar_2/Purchased"));
        Click("Canvas/CharacterSelection/Use");
        Assert.Equal("MainMenu", Screen);
        // Use must save currentAvatar 2, and UseDefault must save -1 with the remaining gold still
        // shown.
        RunUntil(() => Details(id).GetProperty("currentAvatar").GetInt32() == 2, "the avatar in use");
        Click(Menu + "Characters");
        Click("Canvas/CharacterSelection/UseDefault");
        RunUntil(() => Details(id).GetProperty("currentAvatar").GetInt32() == -1, "the default avatar");
        Assert.Equal("1", Text(Menu + "Coins/GoldDollars"));
    }

    [Fact]
    public void CharacterSelection_NotEnoughGold_MessageNothingSpent()
    {
        int id = LoggedIn(0, 1);
        Click(Menu + "Characters");
        Click("Canvas/CharacterSelection/BuyButtons/BuyWithGold");
        // With 1 gold the message appears within the click's frame, and the server record stays
        // unchanged two seconds later.
        Assert.Equal("You do not have sufficient Gold Doller to buy.", Message);
        Ok();
        Run(2f);
        JsonAssert(id, 0, 1, "false", "");
    }

    [Fact]
    public void Leaderboard_AllTimeAndDaily_FollowSaveWinData()
    {
        int ann = NewAccount("ann"), bob = NewAccount("bob");
        // Before the login ann has two wins and bob one, so the all-time board lists ann first as
        // "1:2" and bob as "2:1".
        Api("saveWinData", "user_id", ann);
        Api("saveWinData", "user_id", ann);
        Api("saveWinData", "user_id", bob);
        LogIn("ann");
        Click(Menu + "Leaderboard");
        RunUntil(() => Rows("name").Length == 2, "the all-time rows");
        Assert.Equal(new[] { "ann Name", "bob Name" }, Rows("name"));
        Assert.Equal(new[] { "1:2", "2:1" }, Rows("wins"));

        // Two more wins give bob 3 against ann's 2, so the daily board must list bob first.
        Api("saveWinData", "user_id", bob);
        Api("saveWinData", "user_id", bob);
        Click("Canvas/leaderBoard game/Daily");
        RunUntil(() => Rows("name").FirstOrDefault() == "bob Name", "the daily rows");
        Assert.Equal(new[] { "1:3", "2:2" }, Rows("wins"));
    }

    [Fact]
    public void Settings_SoundAndLanguageKeptAcrossRestart()
    {
        Start();
        Assert.Equal("Settings", Screen);
        // Music and effects are switched off and Chinese (Simplified) chosen on the first Settings
        // screen; the music must stop at once.
        Click("Canvas/Settings/SoundPanel/Music");
        Click("Canvas/Settings/SoundPanel/Effects");
        Click("Canvas/Settings/LanguagePanel/Chinese (Simplified)");
        Assert.False(Component<SoundController>().bgMusicSource.isPlaying);

        // The restart keeps the prefs, so the toggles and LocalizationManager's language must come
        // back as chosen, with the music still silent.
        Start();
        Frames(2);
        Assert.False(IsOn("Canvas/Settings/SoundPanel/Music"));
        Assert.False(IsOn("Canvas/Settings/SoundPanel/Effects"));
        Assert.True(IsOn("Canvas/Settings/LanguagePanel/Chinese (Simplified)"));
        Assert.False(IsOn("Canvas/Settings/LanguagePanel/English (United Kingdom)"));
        Assert.Equal("Chinese (Simplified)", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.False(Component<SoundController>().bgMusicSource.isPlaying);
        // Done must hide the language panel.
        Click("Canvas/Settings/LanguagePanel/Done");
        Assert.False(Shown("Canvas/Settings/LanguagePanel"));
    }

    [Fact]
    public void FacebookShare_AnswersWithTheGamesMessage()
    {
        LoggedIn();
        Frames(1); // the menu's first frame (its Start), before a touch can come
        Click(Menu + "FacebookShare");
        // With no Facebook login, Share answers only with this prompt.
        Assert.Equal("Login with facebook to play with friends and share posts.", Message);
    }

    [Fact]
    public void OpenLinkAndInstructions()
    {
        LoggedIn();
        Click(Menu + "Website");
        // The website link must equal the harness's server url, which the game got through
        // GAME_API_URL.
        Assert.Equal(url, Application.lastOpenedURL);
        Click(Menu + "Instructions");
        Assert.Equal("Instruction", Screen);
        Assert.True(Shown("Canvas/Instruction/Scroll/Text"));
        // Back from the instructions must return to the main menu.
        Click("Canvas/Instruction/Back");
        Assert.Equal("MainMenu", Screen);
    }
}
