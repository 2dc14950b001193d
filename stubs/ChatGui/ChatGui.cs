// Stand-in for the Photon Chat demo's ChatGui (global namespace, as ChannelSelector.cs uses it):
// only ShowChannel, which selects the channel shown. The game's own chat is ChatPUN over PUN RPCs.
using UnityEngine;

public class ChatGui : MonoBehaviour
{
    public string selectedChannelName;

    public void ShowChannel(string channelName)
    {
        selectedChannelName = channelName;
    }
}
