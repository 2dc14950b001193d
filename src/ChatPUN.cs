/*
 * Runs the in-match chat. Typed messages go out through OnSendChatMessageRPC, and received ones
 * arrive through PhotonRPCController.OnChatMessageReceived. Each channel's history is one growing
 * string in channelChats, keyed by the names of the lstChannels objects, and only the selected
 * channel is displayed. "Private" messages are dropped unless their team id matches the local
 * player's, and the "Private" tab is hidden in VS_PLAYER games. The panel slides between two x
 * positions, and a notification dot appears when the chat area refreshes while the panel is
 * closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Config;

public class ChatPUN : MonoBehaviour
{
    public RectTransform ChatPanel;
    public InputField txtMsg;
    public Text chatArea;
    private string CurrentPlayercolor;
    private string CurrentplayerName;
    private RoomType roomType;
    public float currpos;
    public float Targetrpos;
    public Dictionary<string, string> channelChats;
    public List<GameObject> lstChannels;
    public GameObject notificationIndicator;

    /// <summary>
    /// The field is static, so all instances share it; Start resets it to "Public".
    /// </summary>
    private static string currentChannel;
    public ScrollRect scrollRect;
    private bool testTeamChat = false;

    public delegate void SendMessageText(string msg, string channel, string teamId);
    public static event SendMessageText OnSendChatMessageRPC;

    private bool IschatPanelShow;

    private void Awake()
    {
        PhotonRPCController.OnChatMessageReceived += ShowChatMessage;
    }

    private void OnDestroy()
    {
        PhotonRPCController.OnChatMessageReceived -= ShowChatMessage;
    }

    private void Start()
    {
        // The chat panel is hidden in offline games.
        if (GameModel.instance.IsOffline)
        {
            ChatPanel.gameObject.SetActive(false);
        }
        else
        {
            ChatPanel.gameObject.SetActive(true);
        }

        currentChannel = "Public";
        IschatPanelShow = false;

        channelChats = new Dictionary<string, string>();

        for (int i = 0; i < lstChannels.Count; i++)
        {
            // Add throws on duplicate keys, so channel objects need distinct names, and those
            // names must match the channel strings sent with messages.
            channelChats.Add(lstChannels[i].name, "");

            if (testTeamChat == false)
            {
                if (lstChannels[i].name == "Private" && GameModel.instance.gameType == GameType.VS_PLAYER)
                {
                    lstChannels[i].SetActive(false);
                }
            }
        }
        notificationIndicator.SetActive(false);
    }

    public void ToggleChannel(GameObject obj)
    {
        currentChannel = obj.name;
        UpdateCurrentChannelChat();

        Utils.PlaySound("ButtonClick");
    }

    public void SendChatMessage()
    {
        if (txtMsg.text.Trim().Length == 0)
        {
            return;
        }

        CurrentplayerName = UserProfileModel.instance.username;
        CurrentPlayercolor = GameModel.instance.myPlayerColor.ToString();
        // The sender's name is wrapped in a rich-text color tag built from the player color's enum
        // name, e.g. RED with "hello" gives "<color=RED>name</color>: hello".
        string chatMsg = "<color=" + CurrentPlayercolor + ">" + UserProfileModel.instance.username + "</color>" + ": " + txtMsg.text;
        OnSendChatMessageRPC(chatMsg, currentChannel, GameModel.instance.GetMyPlayerTeamId());

        txtMsg.text = "";

        Utils.PlaySound("ButtonClick");
    }

    private void ShowChatMessage(string chatMsg, string channel, string teamId)
    {
        if (channel == "Private" && GameModel.instance.GetMyPlayerTeamId() != teamId)
        {
            return;
        }

        // The channel must be one of the keys created in Start, because += reads the current entry
        // before appending to it.
        channelChats[channel] += "\n" + chatMsg;

        if (currentChannel == channel)
        {
            UpdateCurrentChannelChat();
        }
    }

    private void UpdateCurrentChannelChat()
    {
        print(channelChats[currentChannel]);
        chatArea.text = channelChats[currentChannel];
        // A vertical normalized position of 0 is the bottom of the scroll view, where the newest
        // line is.
        scrollRect.verticalNormalizedPosition = 0f;
        
        // Any refresh while the panel is closed lights the indicator, including a message arriving
        // on the current channel; opening the panel clears it.
        if (!IschatPanelShow) {
            notificationIndicator.SetActive(true);
        }
    }

    private string GetColorCode(Config.PlayerColor color)
    {
        string colorStr = "";
        switch (color)
        {
            case PlayerColor.BLUE:
                colorStr = "BLUE";
                break;
            case PlayerColor.GREEN:
                colorStr = "GREEN";
                break;
            case PlayerColor.ORANGE:
                colorStr = "ORANGE";
                break;
            case PlayerColor.RED:
                colorStr = "RED";
                break;
        }
        return colorStr;
    }

    public void ChatPanelShow()
    {
        // Each call flips the state and tweens anchored x over 0.5 seconds, to Targetrpos when
        // opening and to currpos when closing.
        IschatPanelShow = !IschatPanelShow;
        if (IschatPanelShow)
        {
            ChatPanel.DOAnchorPosX(Targetrpos, 0.5f);
            notificationIndicator.SetActive(false);
        }
        else
        {
            ChatPanel.DOAnchorPosX(currpos, 0.5f);
        }


        Utils.PlaySound("ButtonClick");
    }
}
