/*
 * Shows the end-of-game win or lose screen. Four sources raise winner declarations, and
 * DeclareWinner acts only on the first one. A win is first handed to the skull animation through
 * OnSkullLaughForWinner. Only when OnWinnerAnimationCompleted comes back does IAmWinner show the
 * win screen and raise OnUpdateUserWinData. A loss shows the lose screen at once. Starting the
 * camera animation puts the board back at its stored position and rotation.
 */
using TMPro;
using System;
using UnityEngine;
using Photon.Pun;

namespace LorvoNex
{
    public partial class BoardView : MonoBehaviour
    {
        public GameObject boardObj;
        public GameObject winScreen;
        public GameObject loseScreen;
        public TextMeshProUGUI winMsg;
        public TextMeshProUGUI lossMsg;

        public static Action OnUpdateUserWinData;
        public static Action<string> OnSkullLaughForWinner;

        /// <summary>
        /// Latches on the first declaration, so repeated or conflicting declarations from the other
        /// sources return early.
        /// </summary>
        bool isWinnerDeclared;

        /// <summary>
        /// The handlers are attached to static events, so OnDestroy must detach each one, or a
        /// destroyed view would still be called.
        /// </summary>
        void Awake()
        {
            CameraController.OnStartCameraAnimation += Reset;
            Player.OnDeclareWinner += DeclareWinner;
            BoardController.OnDeclareWinner += DeclareWinner;
            LoadHomeScene.OnDeclareWinner += DeclareWinner;
            PhotonController.OnDeclareWinner += DeclareWinner;
            // The winner's screen waits for this callback, so the win screen appears only after
            // the skull animation finishes.
            SkullAnimationController.OnWinnerAnimationCompleted += IAmWinner;
        }
        void OnDestroy()
        {
            CameraController.OnStartCameraAnimation -= Reset;
            Player.OnDeclareWinner -= DeclareWinner;
            BoardController.OnDeclareWinner -= DeclareWinner;
            LoadHomeScene.OnDeclareWinner -= DeclareWinner;
            PhotonController.OnDeclareWinner -= DeclareWinner;
            SkullAnimationController.OnWinnerAnimationCompleted -= IAmWinner;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
        
        }

        void Reset()
        {
            boardObj.transform.localPosition = initPos;
            boardObj.transform.localEulerAngles = initRotation;
        }

        void DeclareWinner(bool myUserWon, string message)
        {
            if(isWinnerDeclared) return;
            
            isWinnerDeclared = true;
            
            if(myUserWon)
                OnSkullLaughForWinner(message);
            else BetterLuckNextTime(message);
        }
        void IAmWinner(string message)
        {
            winScreen.SetActive(true);
            winMsg.text = message;
            OnUpdateUserWinData();
        }
        void BetterLuckNextTime(string message)
        {
            loseScreen.SetActive(true);
            lossMsg.text = message;
            // Setting the time scale to zero pauses every time-scaled update, and this happens
            // only in offline play.
            if (PhotonNetwork.OfflineMode)
                Time.timeScale = 0f;
        }
    }
}
