// Stand-in for PUN 2's utility script PunPlayerScores: a player's score kept in the custom player
// property "score".
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun.UtilityScripts
{
    public static class ScoreExtensions
    {
        public const string PlayerScoreProp = "score";

        public static void SetScore(this Player player, int newScore)
        {
            Hashtable score = new Hashtable();
            score[PlayerScoreProp] = newScore;
            player.SetCustomProperties(score);
        }

        public static int GetScore(this Player player)
        {
            object score = player.CustomProperties[PlayerScoreProp];
            return score is int value ? value : 0;
        }
    }
}
