/*
 * Creates computer-controlled players for the current Photon room when RoomController raises its
 * add-AI event. It walks the board colors in order, skips the local player's color, and for each
 * other color builds a player, sets its room properties and color through the PhotonModel on this
 * object, and adds it to the room. It stops once noOfPlayers minus one AI players exist.
 * MyLoadBalancing only exposes the protected CreatePlayer, so a Player can be built without anyone
 * joining.
 */
using System.Collections;
using UnityEngine;
using Config;
using Photon.Pun;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class AIPlayerController : MonoBehaviour
{
    private PhotonModel model;



    private void Awake()
    {
        model = GetComponent<PhotonModel>();
        // The event is reached through the class, so the handler is removed again in OnDestroy to
        // stop it running on a destroyed object.
        RoomController.OnAddAIPlayers += AddAIPlayers;
    }



    private void OnDestroy()
    {
        RoomController.OnAddAIPlayers -= AddAIPlayers;
    }



    // Start is called before the first frame update
    void Start()
    {

    }



    // Update is called once per frame
    void Update()
    {

    }



    private void AddAIPlayers(int noOfPlayers, GameMode mode, string myColor)
    {
        // The local player is one of noOfPlayers, so 4 players give 3 AI players.
        var count = noOfPlayers - 1;
        var colors = Statics.GetColorsList();
        var aiCounter = 0;

        foreach (var color in colors)
        {
            if (color.ToString() == myColor)
                continue;

            var Ai = new AIPlayerDetails(color.ToString());
            MyLoadBalancing loadBalancingClient = new MyLoadBalancing();
            // The AI's userId is used as the actor number, and the player is created as local.
            var aiPlayer = loadBalancingClient.CreateMyPlayer(Ai.name, Ai.userId, true, null);
            model.SetAIPlayerPropertiesForRoom(aiPlayer, Ai);
            PhotonNetwork.CurrentRoom.AddPlayer(aiPlayer);
            model.SetPhotonPropertyOnColorSelection(color.ToString(), aiPlayer);
            aiCounter++;

            // The counter is checked after each add, so with count 3 the loop ends after the third
            // AI player.
            if (aiCounter == count)
                break;
        }
    }



    private void MoveAIPlayer()
    {
        
    }
}

public class MyLoadBalancing : Photon.Realtime.LoadBalancingClient
{
    protected override Player CreatePlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
    {
        return base.CreatePlayer(actorName, actorNumber, isLocal, actorProperties);
    }



    public Player CreateMyPlayer(string actorName, int actorNumber, bool isLocal, Hashtable actorProperties)
    {
        return CreatePlayer(actorName, actorNumber, isLocal, actorProperties);
    }

}
