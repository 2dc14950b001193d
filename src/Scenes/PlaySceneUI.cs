/*
 * Builds the in-game canvas. BuildUI adds the screen model and win controller, then calls one
 * builder per group of panels. Several builders store widgets in static fields that PlayScene.cs
 * hands to board-side components, so BuildUI must run before the board is built. Each view sits on
 * an active holder with its panel as a hidden child. Buttons get their handlers through Btn, and
 * private serialized fields are filled by name through Set.
 */
using System;
using System.Collections.Generic;
using Config;
using LorvoNex;
using TMPro;
using UnityEngine;
using static SceneKit;
using UnityEngine.Events;
using UnityEngine.UI;

// The in-game UI of "Play": each view sits on an active holder (so it hears its events from the start)
// with its panel as a hidden child; buttons are wired as the scene wired them in the Inspector.
public static partial class PlayScene
{
    /// <summary>
    /// Filled here and read later by BuildPlayers, BuildDice, BuildSkull and BuildBoard.
    /// </summary>
    static SkullObjUI[] skullWidgets;
    static List<SelectionUI> diceSelectionButtons;
    static GameObject doNotInteractPanel, winScreen, loseScreen;
    static TextMeshProUGUI winMsg, lossMsg;
    static Text debugText;

    static void BuildUI(Transform canvas)
    {
        // Its screens list ends up empty, and popups holds only the pause screen.
        ScreenGamePlayModel screens = canvas.gameObject.AddComponent<ScreenGamePlayModel>();
        canvas.gameObject.AddComponent<WinController>();
        // Starts empty; BuildBoard passes it to BoardController.
        debugText = Label("DebugText", canvas, "");

        SkullWidgets(canvas);
        BucksPanel(canvas);
        DicePanels(canvas);
        CardAndBasePanels(canvas);
        JailPanels(canvas);
        TeamPanels(canvas);
        Chat(canvas);

        // The ack timer's text starts empty.
        RoomAckTimerView ackTimer = Panel("RoomAckTimer", canvas, typeof(RoomAckTimerView)).GetComponent<RoomAckTimerView>();
        ackTimer.timerText = Label("Text", ackTimer.transform, "");
        EventsManager events = Panel("CameraSwitch", canvas, typeof(EventsManager)).GetComponent<EventsManager>();
        // The camera switch button calls EventsManager.CameraSwitchEvent directly.
        Btn("Button", events.transform, "Camera", events.CameraSwitchEvent);

        PauseButtonView pause = Panel("Pause", canvas, typeof(PauseButtonController), typeof(PauseButtonView)).GetComponent<PauseButtonView>();
        // pauseButton is a non-public field, so it is assigned through reflection by name.
        Set(pause, "pauseButton", Btn("PauseButton", pause.transform, "Pause"));
        GameObject popups = Panel("GamePlayPopups", canvas, typeof(GamePlayPopUpController));
        // The pause screen lives under the popups holder and carries its own LoadHomeScene, whose
        // handler both Exit buttons use.
        GameObject pauseScreen = Hidden(Panel("PauseScreen", popups.transform, typeof(PauseScreenView), typeof(LoadHomeScene)));
        Label("Title", pauseScreen.transform, "Paused");
        Set(pauseScreen.GetComponent<PauseScreenView>(), "resumeButton", Btn("Resume", pauseScreen.transform, "Resume"));
        Set(pauseScreen.GetComponent<PauseScreenView>(), "closeButton", Btn("Close", pauseScreen.transform, "X"));
        Btn("Exit", pauseScreen.transform, "Exit game", pauseScreen.GetComponent<LoadHomeScene>().OnButtonClicked);
        // online games have no pause: their exit sits on the board
        Btn("Exit", canvas, "Exit game", pauseScreen.GetComponent<LoadHomeScene>().OnButtonClicked);
        // screens is left as an empty list, not null.
        screens.screens = new List<GameObject>();
        screens.popups = new List<GameObject> { pauseScreen };

        // Created hidden. winScreen and winMsg go to BoardView in BuildBoard.
        winScreen = Hidden(Panel("WinScreen", canvas, typeof(WinView), typeof(LoadHomeScene)));
        WinView win = winScreen.GetComponent<WinView>();
        win.victoryText = Tmp("Victory", winScreen.transform, "");
        winMsg = Tmp("Message", winScreen.transform, "");
        // The bucks-won panel starts hidden inside the win screen, with its amount text as a
        // child.
        win.melsavoBucksWonPanel = Hidden(Panel("BucksWon", winScreen.transform));
        win.melsavoBucksText = Tmp("Amount", win.melsavoBucksWonPanel.transform, "");
        Btn("Home", winScreen.transform, "Home", winScreen.GetComponent<LoadHomeScene>().OnHomeButtonClicked);
        // The lose screen has no view component: only its message text is handed out (as lossMsg),
        // and Home is wired directly.
        loseScreen = Hidden(Panel("LoseScreen", canvas, typeof(LoadHomeScene)));
        Label("Title", loseScreen.transform, "Better luck next time");
        lossMsg = Tmp("Message", loseScreen.transform, "");
        Btn("Home", loseScreen.transform, "Home", loseScreen.GetComponent<LoadHomeScene>().OnHomeButtonClicked);
        // Hidden blocking Image, handed to the skull controller in BuildSkull.
        doNotInteractPanel = Hidden(Panel("DoNotInteract", canvas, typeof(Image)));
    }

    // The per-player widgets (name, dice, AI mark, turn clock); their Skullybucks rows sit on one board
    // that the first share-out shows (SkullBucks' grandparent).
    static void SkullWidgets(Transform canvas)
    {
        // The widgets' holder stays active, while each widget and the bucks board start hidden.
        Transform holder = Panel("SkullWidgets", canvas).transform;
        GameObject bucksBoard = Hidden(Panel("BucksBoard", canvas));
        // Four slots, each filled at index colour value - 1, so each colour must map into 1..4.
        skullWidgets = new SkullObjUI[4];
        foreach (PlayerColor color in Statics.GetColorsList())
        {
            SkullObjUI w = Hidden(Panel("Skull_" + color, holder, typeof(SkullObjUI))).GetComponent<SkullObjUI>();
            w.Username = Label("Username", w.transform, color.ToString());
            w.AI_Indicator = Img("AI", w.transform);
            // The AI mark, the dice icon and the timer start at scale zero rather than
            // deactivated.
            w.AI_Indicator.transform.localScale = Vector3.zero;
            w.Dice = Img("Dice", w.transform);
            w.Dice.transform.localScale = Vector3.zero;
            w.DiceValue = Label("DiceValue", w.transform, "");
            w.Timer = Panel("Timer", w.transform);
            w.Timer.transform.localScale = Vector3.zero;
            w.Clock = Img("Clock", w.Timer.transform);
            // The disconnected sprite is a blank sprite, not an object in the widget.
            w.DisconnectUI = Blank("Disconnected");
            // The chain is bucksBoard → "Bucks_<colour>" → "SkullBucks", so each widget's
            // SkullBucks panel has bucksBoard as its grandparent.
            w.SkullBucks = Panel("SkullBucks", Panel("Bucks_" + color, bucksBoard.transform).transform);
            // Each colour's amount label starts at "0".
            Label("Amount", w.SkullBucks.transform, "0");
            skullWidgets[(int)color - 1] = w;
        }
    }

    // This player's Skullybucks counter (shown once the dice exist) with the flying coin, and the real
    // wallet balance.
    static void BucksPanel(Transform canvas)
    {
        // The view and the roll worker share one object, so the worker is found with GetComponent
        // on the view.
        PlaySceneUIView view = Panel("PlaySceneUI", canvas, typeof(PlaySceneUIView), typeof(RollNumberAnimationWorker)).GetComponent<PlaySceneUIView>();
        view.skullybucksPanel = Hidden(Panel("SkullybucksPanel", view.transform, typeof(Animator)));
        // One state, "CoinsRoll", lasting half a second.
        view.skullybucksPanel.GetComponent<Animator>().AddState("CoinsRoll", 0.5f);
        view.skullybucksIcon = Img("Icon", view.skullybucksPanel.transform).gameObject;
        RollNumberAnimationWorker roll = view.GetComponent<RollNumberAnimationWorker>();
        // The rolling number starts as the text "0000".
        roll.contentHolder = Tmp("Skullybucks", view.skullybucksPanel.transform, "0000").gameObject;
        roll.coinStartPoint = Panel("CoinStart", view.transform);
        // The coin starts 300 units below the view's centre and flies to the Skullybucks icon.
        roll.coinStartPoint.transform.localPosition = new Vector3(0, -300, 0);
        roll.coinEndPoint = view.skullybucksIcon;
        // The coin template goes under prefabs, which Build sets before calling BuildUI.
        roll.coinObject = Img("Coin", prefabs).transform;
        roll.duration = 1f;
    }

    static void DicePanels(Transform canvas)
    {
        // The panel starts hidden; its button calls the view's OnRollButtonClicked.
        RollDiceView roll = Panel("RollDiceView", canvas, typeof(RollDiceView)).GetComponent<RollDiceView>();
        roll.rollDiceUI = Hidden(Panel("RollDicePanel", roll.transform));
        roll.rollDiceButton = Btn("RollDice", roll.rollDiceUI.transform, "Roll dice", roll.OnRollButtonClicked);
        Img("BlackCircle", roll.rollDiceButton.transform);
        roll.rollDiceImageHolder = Img("RollDiceImage", roll.rollDiceUI.transform);
        roll.reRollSprite = Blank("ReRoll");
        // The get-out-of-jail area sits inside the roll panel, so it is hidden whenever that panel
        // is.
        roll.getOutOfJailZoneUI = Img("GetOutOfJail", roll.rollDiceUI.transform).gameObject;
        roll.gojButton = Btn("UseCard", roll.getOutOfJailZoneUI.transform, "Use get out of jail card", roll.OnGojCardButtonClicked);
        roll.gojCardCountText = Tmp("Count", roll.getOutOfJailZoneUI.transform, "0");

        SelectDiceView select = Panel("SelectDiceView", canvas, typeof(SelectDiceView)).GetComponent<SelectDiceView>();
        select.selectDicePanel = Hidden(Panel("SelectDicePanel", select.transform));
        Label("Title", select.selectDicePanel.transform, "Choose a die");
        diceSelectionButtons = new List<SelectionUI>();
        for (int i = 1; i <= 2; i++)
        {
            // Two buttons with no label, each carrying a SelectionUI. A click calls that
            // SelectionUI's OnButtonClicked, and the list goes to DiceController in BuildDice.
            Button b = Btn("Dice" + i, select.selectDicePanel.transform, null, null, typeof(SelectionUI));
            SelectionUI s = b.GetComponent<SelectionUI>();
            s.imgDiceValue = Img("Value", b.transform);
            b.onClick.AddListener(s.OnButtonClicked);
            diceSelectionButtons.Add(s);
        }

        CoinCollectionView coins = Panel("CoinCollectionView", canvas, typeof(CoinCollectionView)).GetComponent<CoinCollectionView>();
        coins.coinCollectionPanel = Hidden(Panel("CoinCollectionPanel", coins.transform));
        // The coin collection text starts empty.
        coins.text = Tmp("Text", coins.coinCollectionPanel.transform, "");
    }

    static void CardAndBasePanels(Transform canvas)
    {
        SelectCardView cards = Panel("SelectCardView", canvas, typeof(SelectCardView)).GetComponent<SelectCardView>();
        // The card panel is stored in the field named selectDicePanel.
        cards.selectDicePanel = Hidden(Panel("SelectCardPanel", cards.transform));
        Label("Title", cards.selectDicePanel.transform, "Draw a card");
        // Each deck button passes its DeckColor name as a string to ShuffleDeck.
        cards.silverDeck = Btn("SilverDeck", cards.selectDicePanel.transform, "Silver deck", () => cards.ShuffleDeck(DeckColor.SILVER.ToString()));
        cards.goldDeck = Btn("GoldDeck", cards.selectDicePanel.transform, "Gold deck", () => cards.ShuffleDeck(DeckColor.GOLD.ToString()));

        // Bases 2..11 can be bought; the popup finds the base by the tile's first position.
        BuyBaseView buy = Panel("BuyBaseView", canvas, typeof(BuyBaseView)).GetComponent<BuyBaseView>();
        buy.buyBasePanel = Hidden(Panel("BuyBasePanel", buy.transform));
        // The price is written into the title once, when the scene is built. A later change to
        // Statics.basePrice does not update this label.
        Label("Title", buy.buyBasePanel.transform, "Buy this base for " + Statics.basePrice + "?");
        buy.baseNumber = Img("BaseNumber", buy.buyBasePanel.transform).gameObject;
        Label("Number", buy.baseNumber.transform, "");
        buy.buyBtn = Btn("Buy", buy.buyBasePanel.transform, "Buy");
        buy.cancelBtn = Btn("Cancel", buy.buyBasePanel.transform, "Cancel");
        buy.baseNumSprites = new List<BaseNumSprite>();
        // Ten entries. The locator is BasePositions[n - 1], so base 2 maps to BasePositions[1] and
        // base 11 to BasePositions[10].
        for (int n = 2; n <= 11; n++)
            buy.baseNumSprites.Add(new BaseNumSprite { baseNumber = n.ToString(), locatorNumber = BoardLayout.BasePositions[n - 1], sprite = Blank("Base_" + n) });

        // Use and Skip get no handlers here.
        UseGOJCardView use = Panel("UseGOJCardView", canvas, typeof(UseGOJCardView)).GetComponent<UseGOJCardView>();
        use.useCardPanel = Hidden(Panel("UseCardPanel", use.transform));
        Label("Title", use.useCardPanel.transform, "Use your get out of jail card?");
        use.useButton = Btn("Use", use.useCardPanel.transform, "Use");
        use.skipButton = Btn("Skip", use.useCardPanel.transform, "Skip");

        HoldGOJCardView hold = Panel("HoldGOJCardView", canvas, typeof(HoldGOJCardView)).GetComponent<HoldGOJCardView>();
        // The hold panel also carries a CanvasGroup.
        hold.holdCardPanel = Hidden(Panel("HoldCardPanel", hold.transform, typeof(CanvasGroup)));
        Label("Title", hold.holdCardPanel.transform, "Get out of jail card");
        // Keep and Use call the hold view's own handlers.
        hold.getOutOfJailButton = Btn("Hold", hold.holdCardPanel.transform, "Keep it", hold.OnHoldGOJClicked);
        hold.useGOJButton = Btn("Use", hold.holdCardPanel.transform, "Use it now", hold.OnUseGOJClicked);

        PlayerGOJCardView mine = Panel("PlayerGOJCardView", canvas, typeof(PlayerGOJCardView)).GetComponent<PlayerGOJCardView>();
        mine.gojPanel = Hidden(Panel("GOJPanel", mine.transform));
        Label("Title", mine.gojPanel.transform, "Get out of jail cards");
        // The card count starts at "0".
        mine.gojCountText = Tmp("Count", mine.gojPanel.transform, "0");
    }

    static void JailPanels(Transform canvas)
    {
        ReleaseFromJailView jail = Panel("ReleaseFromJailView", canvas, typeof(ReleaseFromJailView)).GetComponent<ReleaseFromJailView>();
        // Stores the hidden options panel on the view and keeps its transform for the children
        // below.
        Transform panel = (jail.releaseOptionsPanel = Hidden(Panel("ReleaseOptionsPanel", jail.transform, typeof(CanvasGroup)))).transform;
        jail.playerNameText = Tmp("PlayerName", panel, "");
        // Each release button passes its ReleaseFromJailOptions name as a string to the same
        // OnButtonClicked.
        jail.useGOJCardButton = Btn("UseGOJCard", panel, "Use card", () => jail.OnButtonClicked(ReleaseFromJailOptions.USE_GOJ_CARD.ToString()));
        jail.numberOfGOJCardText = Tmp("Count", jail.useGOJCardButton.transform, "0");
        jail.payToBankButton = Btn("PayToBank", panel, "Pay 500 to the bank", () => jail.OnButtonClicked(ReleaseFromJailOptions.PAY_TO_BANK.ToString()));
        // The skip button gets no label from Btn; its text comes from the separate skipTurnText
        // label.
        jail.skipButton = Btn("Skip", panel, null, () => jail.OnButtonClicked(ReleaseFromJailOptions.SKIP_TURN.ToString()));
        jail.skipTurnText = Tmp("Text", jail.skipButton.transform, "");
    }

    // Team play: borrowing from and lending to the team-mate, and real Skullybucks to survive an attack.
    static void TeamPanels(Transform canvas)
    {
        // Attack and Pass get no handlers here.
        AttackTeamPlayerView attack = Panel("AttackTeamPlayerView", canvas, typeof(AttackTeamPlayerView)).GetComponent<AttackTeamPlayerView>();
        attack.confirmAttackPanel = Hidden(Panel("ConfirmAttackPanel", attack.transform));
        Label("Title", attack.confirmAttackPanel.transform, "Attack your team-mate?");
        attack.attackBtn = Btn("Attack", attack.confirmAttackPanel.transform, "Attack");
        attack.cancelBtn = Btn("Cancel", attack.confirmAttackPanel.transform, "Pass");

        GameObject borrow = Panel("BorrowMoney", canvas, typeof(BorrowMoneyController), typeof(BorrowMoneyView));
        // The button is hidden through its GameObject, and then its Button component is fetched
        // back for the view.
        borrow.GetComponent<BorrowMoneyView>().borrowButton = Hidden(Btn("Borrow", borrow.transform, "Borrow from team-mate").gameObject).GetComponent<Button>();

        LendMoneyView lend = Panel("LendMoneyView", canvas, typeof(LendMoneyView)).GetComponent<LendMoneyView>();
        lend.lendMoneyPanel = Hidden(Panel("LendMoneyPanel", lend.transform));
        Label("Title", lend.lendMoneyPanel.transform, "Your team-mate asks for Skullybucks");
        // The amount field is built from a bare node with RectTransform, Image and InputField.
        lend.skullybucksInputField = SceneKit.Node("Amount", lend.lendMoneyPanel.transform, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
        // The error text is set up front, ready for the view to show.
        lend.errorText = Label("Error", lend.lendMoneyPanel.transform, "Enter an amount you have");
        lend.lendButton = Btn("Lend", lend.lendMoneyPanel.transform, "Lend");
        lend.cancelButton = Btn("Cancel", lend.lendMoneyPanel.transform, "Refuse");

        LendResponseView response = Panel("LendResponseView", canvas, typeof(LendResponseView)).GetComponent<LendResponseView>();
        response.lendMoneyResponsePanel = Hidden(Panel("LendResponsePanel", response.transform));
        response.lendMoneyResponseText = Label("Text", response.lendMoneyResponsePanel.transform, "");
        // The OK button gets no handler here.
        response.okButton = Btn("Ok", response.lendMoneyResponsePanel.transform, "OK");

        // The real balance text sits on the always-active holder, outside the hidden confirm
        // panel.
        RealWalletView wallet = Panel("RealWalletView", canvas, typeof(RealWalletView)).GetComponent<RealWalletView>();
        wallet.realMelsavoBucksText = Tmp("RealSkullybucks", wallet.transform, "");
        wallet.confirmWalletUsagePanel = Hidden(Panel("ConfirmWalletPanel", wallet.transform));
        Label("Title", wallet.confirmWalletUsagePanel.transform, "Pay the attack fee with your own Skullybucks?");
        wallet.useWalletButton = Btn("Use", wallet.confirmWalletUsagePanel.transform, "Pay");
        wallet.cancelButton = Btn("Cancel", wallet.confirmWalletUsagePanel.transform, "Give up");
    }

    // The chat (online only): a public and a team ("Private") channel.
    static void Chat(Transform canvas)
    {
        // ChatGui is a separate node beside the chat panel.
        SceneKit.Node("ChatGui", canvas, typeof(ChatGui));
        ChatPUN chat = Panel("Chat", canvas, typeof(ChatPUN)).GetComponent<ChatPUN>();
        chat.ChatPanel = Panel("ChatPanel", chat.transform).GetComponent<RectTransform>();
        // Starting values for two ChatPUN fields, set as the Inspector would.
        chat.currpos = 0f;
        chat.Targetrpos = 300f;
        Btn("ChatButton", chat.ChatPanel, "Chat", chat.ChatPanelShow);
        chat.notificationIndicator = Img("NewMessage", chat.ChatPanel).gameObject;
        chat.lstChannels = new List<GameObject>();
        // Two channels. b is declared inside the loop, so each click handler captures its own
        // button.
        foreach (string channel in new[] { "Public", "Private" })
        {
            Button b = Btn(channel, chat.ChatPanel, null, null, typeof(ChannelSelector));
            Label("Text", b.transform, channel);
            b.GetComponent<ChannelSelector>().Channel = channel;
            b.onClick.AddListener(() => chat.ToggleChannel(b.gameObject));
            chat.lstChannels.Add(b.gameObject);
        }
        // The scroll view's content is the chat label's RectTransform, so the text itself is what
        // scrolls.
        chat.scrollRect = SceneKit.Node("Messages", chat.ChatPanel, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        chat.chatArea = Label("ChatArea", chat.scrollRect.transform, "");
        chat.scrollRect.content = chat.chatArea.GetComponent<RectTransform>();
        chat.txtMsg = SceneKit.Node("Message", chat.ChatPanel, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
        // Send calls ChatPUN.SendChatMessage; the typed text is read from txtMsg.
        Btn("Send", chat.ChatPanel, "Send", chat.SendChatMessage);
    }

    #region UI helpers

    // A [SerializeField] private field, as the Inspector sets it.
    static void Set(Component c, string field, object value)
    {
        // Looks up a non-public instance field on the component's runtime type. Private fields
        // declared in a base class are not found this way. If the name does not match, GetField
        // returns null and SetValue throws a NullReferenceException. A value of the wrong type
        // makes SetValue throw an ArgumentException.
        c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(c, value);
    }

    #endregion
}
