/*
 * Shows a banner when a tile pays from the bank and hides it after autoHideTime seconds. On
 * hiding, it reports the stored turn through OnCoinCollectionAnimationFinished.
 */
using System;
using TMPro;
using UnityEngine;

namespace LorvoNex
{
    public class CoinCollectionView : MonoBehaviour
    {
        public static Action<int> OnCoinCollectionAnimationFinished;
        public float autoHideTime = 1.5f;
        public GameObject coinCollectionPanel;
        public TextMeshProUGUI text;

        /// <summary>
        /// If a second payout arrives before the timer ends, this is overwritten, and both
        /// completions report the later turn.
        /// </summary>
        int _currentTurn;

        void Awake()
        {
            BoardTile.OnCollectAmountFromBank += OnCoinCollected;
        }
        void OnDestroy()
        {
            BoardTile.OnCollectAmountFromBank -= OnCoinCollected;
        }

        void OnCoinCollected(int currentTurn, int amount)
        {
            _currentTurn = currentTurn;
            coinCollectionPanel.SetActive(true);
            // For example, an amount of 200 displays "$200 COIN COLLECTED".
            text.text = "$" + amount + " COIN COLLECTED";
            var worker = Utils.CreateCoroutineWorker();
            worker.OnCoroutineCompleted += OnCoinAnimationComplete;
            worker.StartWaitCoroutine(autoHideTime, false);
            Utils.PlaySound("CoinCollect");
        }
        void OnCoinAnimationComplete(object obj)
        {
            OnCoinCollectionAnimationFinished.Invoke(_currentTurn);
            coinCollectionPanel.SetActive(false);
        }

    }
}
