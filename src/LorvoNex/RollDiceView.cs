/*
 * Runs the dice-roll panel for a turn. It listens for static events from Player,
 * ReleaseFromJailView and BoardController, and shows or hides the roll button and the jail-card
 * panel. A click, real or automatic, tints the pressed control red and waits half a second through
 * a coroutine worker. It then raises a roll, reroll or jail-card event. Auto-play reaches the same
 * click paths after a one-second wait. SetDicePanel stores isReroll and currentPlayerTurnId, and
 * the completion handler reads them later.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LorvoNex
{
    public class RollDiceView : MonoBehaviour
    {
        [Header("Roll Dice")]
        public GameObject rollDiceUI;
        public GameObject getOutOfJailZoneUI;
        public TextMeshProUGUI gojCardCountText;
        public Button gojButton;

        /// <summary>
        /// OnRollButtonClicked calls Invoke directly, so this needs a subscriber before any roll is
        /// pressed.
        /// </summary>
        public static Action OnDisableLeanTouch;
        public static Action<int> OnSendGOJCardPlayedRPC; // int -> playerTurn

        public static Action<bool> OnShowReleaseFromJailUI; // bool -> show

        /// <summary>
        /// Set from each panel setup. It picks the reroll sprite and decides whether completion
        /// raises OnRollDice or OnReRollDice.
        /// </summary>
        private bool isReroll = false;
        public Sprite reRollSprite;

        public Button rollDiceButton;
        public Image rollDiceImageHolder;
        public delegate void RollDice();
        public static event RollDice OnRollDice;

        public delegate void ReRollDice();
        public static event ReRollDice OnReRollDice;

        public delegate void TestRollDice(Config.CameraAnimations animations);
        public static event TestRollDice OnTestRollDice;

        /// <summary>
        /// Copied from data.myTurnId on every SetDicePanel call, including hiding calls. It is
        /// later sent with OnSendGOJCardPlayedRPC.
        /// </summary>
        private int currentPlayerTurnId = 0;

        private void Awake()
        {
            // These are static events, so each subscription here has a matching removal in
            // OnDestroy. Without it they would keep calling a destroyed view.
            Player.OnShowDiceUI += SetDicePanel;
            ReleaseFromJailView.OnAutoPlayDice += AutoPlayDice;
            ReleaseFromJailView.OnShowHideDiceUI += ShowHideUI;
            BoardController.OnShowHideUI += ShowHideUI;
        }

        private void OnDestroy()
        {
            Player.OnShowDiceUI -= SetDicePanel;
            ReleaseFromJailView.OnAutoPlayDice -= AutoPlayDice;
            ReleaseFromJailView.OnShowHideDiceUI -= ShowHideUI;
            BoardController.OnShowHideUI -= ShowHideUI;
            StopAllCoroutines();
        }

        private void SetDicePanel(Config.RollDiceParams data)
        {
            //play roll dice sound
            if (!data.isAutoPlay && !data.reroll)
            {
                if (data.on)
                {
                    if (BoardData.instance.isFirstTurnBattle)
                    {
                        SkullAnimationController.instance.PlayDiceRollFirstbattleAudio();
                    }
                    else
                    {
                        SkullAnimationController.instance.PlayDiceRollAudio();
                    }
                }
            }
            // Auto-play forces the panel visible so flow reaches SetDiceDetails. For example,
            // on=false with isAutoPlay=true still shows the panel and schedules a roll.
            if (!data.on && data.isAutoPlay)
            {
                data.on = true;
            }
            ShowHideUI(data.on);
            // The jail-card panel and the turn id update before the early return, so they still
            // change when the panel is being hidden.
            ShowHideGOJPanel(data.gojCardCount, data.level, data.inJailZone, data.reroll);
            currentPlayerTurnId = data.myTurnId;

            if (!data.on)
                return;

            SetDiceDetails(data);
        }

        private void SetDiceDetails(Config.RollDiceParams data)
        {
            DiceController.instance.currentPlayerInJail = data.inJailZone;
            isReroll = data.reroll;
            SetUISprite();
            // During auto-play the buttons are disabled so a manual click cannot race the
            // scheduled one.
            SetButtonInteractable(!data.isAutoPlay);

            // In the jail zone no roll is scheduled here. That path runs through
            // ReleaseFromJailView.OnAutoPlayDice, which also calls AutoPlayDice.
            if (data.isAutoPlay && !data.inJailZone)
            {
                AutoPlayDice(data);
            }
        }

        private void ShowHideUI(bool on)
        {
            rollDiceUI.SetActive(on);
        }

        private void ShowHideGOJPanel(int noOfCards, Config.Level level, bool inJailZone, bool reroll)
        {
            // Example: 2 cards, outside the jail zone and not a reroll gives true. Any reroll or 0
            // cards hides the panel, but the count text still updates.
            bool canPlayGojCard = (!inJailZone && !reroll && noOfCards > 0) ? true : false;
            getOutOfJailZoneUI.SetActive(canPlayGojCard);
            gojCardCountText.text = noOfCards.ToString();
        }

        public void OnGojCardButtonClicked()
        {
            CallGOJCardSelected();
        }

        public void OnRollButtonClicked()
        {
            SetButtonInteractable(false);
            SkullAnimationController.instance.StopAudio();
            OnDisableLeanTouch.Invoke();
            // The red tint on the "BlackCircle" child marks the pressed button until ReSetUI
            // restores white.
            rollDiceButton.transform.Find("BlackCircle").GetComponent<Image>().color = Color.red;
            var roll = Utils.CreateCoroutineWorker();
            // This string is the tag OnButtonSelected matches to pick the event to raise.
            roll.objData = isReroll ? "ReRoll" : "Roll";
            roll.OnCoroutineCompleted += OnButtonSelected;
            roll.StartWaitCoroutine(0.5f);
        }
        private void SetUISprite()
        {
            rollDiceImageHolder.overrideSprite = isReroll ? reRollSprite : null;
        }

        private void SetButtonInteractable(bool on)
        {
            rollDiceButton.interactable = on;
            gojButton.interactable = on;
        }

        private void AutoPlayDice(System.Object data)
        {
            var roll = Utils.CreateCoroutineWorker();
            roll.OnCoroutineCompleted += CallRollDiceForPlayer;
            roll.objData = data;
            // A one-second delay before the automatic choice, compared with half a second after a
            // click.
            roll.StartWaitCoroutine(1);
        }

        private void CallRollDiceForPlayer(System.Object data)
        {
            if (data == null)
            {
                OnRollButtonClicked();
                return;
            }

            // Auto-play prefers a jail card whenever one is held, but not on a reroll, where the
            // jail-card panel is hidden. Null data means a plain roll.
            if ((data as Config.RollDiceParams).gojCardCount > 0 && !(data as Config.RollDiceParams).reroll)
                CallGOJCardSelected();
            else
                OnRollButtonClicked();
        }

        private void CallGOJCardSelected()
        {
            SetButtonInteractable(false);

            getOutOfJailZoneUI.transform.GetComponent<Image>().color = Color.red;

            var worker = Utils.CreateCoroutineWorker();
            worker.objData = "GOJ";
            worker.OnCoroutineCompleted += OnButtonSelected;
            worker.StartWaitCoroutine(0.5f);

        }

        /// <summary>
        /// Runs when the half-second wait ends. "Roll" and "ReRoll" raise their events and hide the
        /// release-from-jail UI. Any other tag, here "GOJ", sends the jail-card RPC with the stored
        /// turn id.
        /// </summary>
        private void OnButtonSelected(System.Object obj)
        {
            ShowHideUI(false);
            if (obj.ToString() == "Roll" || obj.ToString() == "ReRoll")
            {
                if (obj.ToString() == "Roll")
                    OnRollDice.Invoke();
                else
                    OnReRollDice.Invoke();

                OnShowReleaseFromJailUI.Invoke(false);
            }
            else
                OnSendGOJCardPlayedRPC.Invoke(currentPlayerTurnId);

            ReSetUI();
        }

        private void ReSetUI()
        {
            // Both tints go back to white so the next time the panel shows, neither control
            // appears pressed.
            this.rollDiceButton.transform.Find("BlackCircle").GetComponent<Image>().color = Color.white;
            getOutOfJailZoneUI.transform.GetComponent<Image>().color = Color.white;
        }
    }
}
