using UnityEngine;

namespace LorvoNex
{
    /// <summary>
    /// The board's starting pose, kept so Reset can put the board back, and the finger control that
    /// lets a player turn the board: on at each turn and after the dice zoom-out, off while a piece
    /// moves or the dice are rolled.
    /// </summary>
    public partial class BoardView
    {
        public Vector3 initPos;
        public Vector3 initRotation;
        public Lean.Touch.LeanFingerSwipe boardTouchControl;

        bool isInitPoseStored;

        void OnEnable()
        {
            if (!isInitPoseStored)
            {
                initPos = boardObj.transform.localPosition;
                initRotation = boardObj.transform.localEulerAngles;
                isInitPoseStored = true;
            }

            BoardController.OnEnableLeanTouch += EnableLeanTouch;
            Player.OnDisableLeanTouch += DisableLeanTouch;
            RollDiceView.OnDisableLeanTouch += DisableLeanTouch;
        }

        void OnDisable()
        {
            BoardController.OnEnableLeanTouch -= EnableLeanTouch;
            Player.OnDisableLeanTouch -= DisableLeanTouch;
            RollDiceView.OnDisableLeanTouch -= DisableLeanTouch;
        }

        void EnableLeanTouch()
        {
            SetLeanTouch(true);
        }

        void DisableLeanTouch()
        {
            SetLeanTouch(false);
        }

        void SetLeanTouch(bool on)
        {
            if (boardTouchControl != null)
                boardTouchControl.enabled = on;
        }
    }
}
