using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Config;

/// <summary>
/// Owns the two dice of the Play scene. On the client that throws them it turns the rolls into a
/// result: each die is read from its rest orientation, then the opening roll sends the sum, a
/// jailed player's roll checks for two equal dice, and any other roll offers the choice of one die
/// (to a person through the selection panel, to a computer player through AIMoveHelper). The value
/// is sent once the dice zoom-out has finished, so the piece moves after the camera leaves the dice.
/// </summary>
public class DiceController : MonoBehaviour
{
    public static DiceController instance;

    #region Events

    public static Action OnReRollDice;
    public static Action<List<GameObject>, List<int>, int> OnPlayBestMoveForAIPlayer;
    public static Action<bool> OnShowDiceSelectionUI;
    public static Action<bool> OnSetSync;

    // Requests sent to the whole room through PhotonRPCController.
    public static Action<int> OnCallRollDiceMsgRPC;
    public static Action<int> OnCallSwitchPlayerTurnRPC;
    public static Action OnCallMoveDiceCollidersAwayRPC;
    public static Action<int, int> OnCallDiceValueRPC;
    public static Action<int, bool> OnCallDiceValueFromJailZoneRPC;
    public static Action<bool> OnCallAllowMoveBoardRPC;

    #endregion

    const int CARD_VALUE = 6;

    public List<GameObject> diceList = new List<GameObject>();
    public List<SelectionUI> selectionButtons;
    public bool currentPlayerInJail;

    int rollsCompleted;
    int pendingDiceValue = -1;
    bool isSpecialDice;
    readonly Dictionary<GameObject, int> diceValues = new Dictionary<GameObject, int>();

    public Vector3 FallPosition
    {
        get { return DiceModel.instance._fallPosition.position; }
    }

    public Vector3 StartPosition(int id)
    {
        return DiceModel.instance._startPosition[id - 1].position;
    }

    public Quaternion StartRotation(int id)
    {
        return DiceModel.instance._startPosition[id - 1].rotation;
    }

    #region Unity Methods

    void Awake()
    {
        instance = this;
        SetEvents(true);
    }

    void OnDestroy()
    {
        SetEvents(false);
        if (instance == this)
            instance = null;
    }

    void SetEvents(bool awake)
    {
        if (awake)
        {
            DiceSwipeControl.OnAddDiceToList += AddDice;
            DiceSwipeControl.OnRemoveDiceFromList += RemoveDice;
            DiceSwipeControl.OnOwnershipReceived += OwnershipReceived;
            DiceSwipeControl.OnDiceRollCompleted += DiceRollCompleted;
            DiceSwipeControl.OnDiceGrounded += DiceGrounded;
            LorvoNex.RollDiceView.OnRollDice += RollDice;
            LorvoNex.RollDiceView.OnReRollDice += ResetRoll;
            PhotonRPCController.OnSendRollDiceMsg += SetSyncOnForRoll;
            BoardController.OnSetSpecialDice += SetSpecialDice;
            SelectionUI.OnDiceSelected += DiceSelected;
            ZoomCamera.OnCurrentPlayerDiceZoomOut += SendPendingDiceValue;
        }
        else
        {
            DiceSwipeControl.OnAddDiceToList -= AddDice;
            DiceSwipeControl.OnRemoveDiceFromList -= RemoveDice;
            DiceSwipeControl.OnOwnershipReceived -= OwnershipReceived;
            DiceSwipeControl.OnDiceRollCompleted -= DiceRollCompleted;
            DiceSwipeControl.OnDiceGrounded -= DiceGrounded;
            LorvoNex.RollDiceView.OnRollDice -= RollDice;
            LorvoNex.RollDiceView.OnReRollDice -= ResetRoll;
            PhotonRPCController.OnSendRollDiceMsg -= SetSyncOnForRoll;
            BoardController.OnSetSpecialDice -= SetSpecialDice;
            SelectionUI.OnDiceSelected -= DiceSelected;
            ZoomCamera.OnCurrentPlayerDiceZoomOut -= SendPendingDiceValue;
        }
    }

    #endregion

    #region Dice list

    void AddDice(GameObject dice)
    {
        if (!diceList.Contains(dice))
            diceList.Add(dice);
    }

    void RemoveDice(GameObject dice)
    {
        diceList.Remove(dice);
        diceValues.Remove(dice);
    }

    void SetSpecialDice()
    {
        isSpecialDice = true;
    }

    #endregion

    #region Roll

    /// <summary>
    /// The player whose turn it is now holds the dice, so every client switches to that turn.
    /// </summary>
    void OwnershipReceived(int currentTurn)
    {
        OnCallSwitchPlayerTurnRPC?.Invoke(currentTurn);
    }

    /// <summary>
    /// Every camera zooms to the dice; the client whose turn it is throws them when the zoom ends.
    /// </summary>
    void RollDice()
    {
        ResetRoll();
        OnCallRollDiceMsgRPC?.Invoke((int)CameraAnimations.FOCUS_DICE);
    }

    void ResetRoll()
    {
        rollsCompleted = 0;
        pendingDiceValue = -1;
        diceValues.Clear();
    }

    void SetSyncOnForRoll(CameraAnimations animation)
    {
        OnSetSync?.Invoke(true);
    }

    void DiceRollCompleted()
    {
        rollsCompleted++;
        if (rollsCompleted < diceList.Count)
            return;

        rollsCompleted = 0;
        OnCallMoveDiceCollidersAwayRPC?.Invoke();
    }

    /// <summary>
    /// A die resting on an edge has no face up and the turn is rolled again.
    /// </summary>
    void DiceGrounded(GameObject dice)
    {
        int value = ReadDiceValue(dice.transform.localEulerAngles);
        if (value == 0)
        {
            ResetRoll();
            OnReRollDice?.Invoke();
            return;
        }

        diceValues[dice] = value;
        if (diceValues.Count < diceList.Count)
            return;

        ProcessDiceValues();
    }

    void ProcessDiceValues()
    {
        List<int> values = new List<int>();
        foreach (GameObject dice in diceList)
            values.Add(diceValues[dice]);

        if (BoardData.instance.isFirstTurnBattle)
        {
            int sum = 0;
            foreach (int value in values)
                sum += value;
            SendDiceValue(sum);
            return;
        }

        bool sameDice = values[0] == values[1];
        // In jail only two equal dice or a card (6) can help, so the choice is offered only for a 6.
        if (currentPlayerInJail && (sameDice || !values.Contains(CARD_VALUE)))
        {
            OnCallDiceValueFromJailZoneRPC?.Invoke(BoardData.instance.CurrentPlayerTurn, sameDice);
            return;
        }

        ShowDiceSelection(values);
    }

    void ShowDiceSelection(List<int> values)
    {
        bool isAutoPlay = BoardData.instance.IsAutoPlay;
        List<Sprite> faces = isSpecialDice ? DiceModel.instance.specialDiceFaces : DiceModel.instance.diceFaces;

        for (int i = 0; i < selectionButtons.Count && i < diceList.Count; i++)
        {
            Sprite face = faces != null && faces.Count >= values[i] ? faces[values[i] - 1] : null;
            selectionButtons[i].SetDetails(diceList[i], face);
            selectionButtons[i].GetComponent<Button>().interactable = !isAutoPlay;
        }

        OnShowDiceSelectionUI?.Invoke(true);

        if (isAutoPlay)
            OnPlayBestMoveForAIPlayer?.Invoke(diceList, values, BoardData.instance.CurrentPlayerTurn);
    }

    void DiceSelected(GameObject dice)
    {
        int value = diceValues[dice];
        if (currentPlayerInJail && value != CARD_VALUE)
        {
            OnCallDiceValueFromJailZoneRPC?.Invoke(BoardData.instance.CurrentPlayerTurn, false);
            return;
        }

        SendDiceValue(value);
    }

    /// <summary>
    /// Every camera leaves the dice; the value follows when this client's zoom-out has finished.
    /// </summary>
    void SendDiceValue(int value)
    {
        pendingDiceValue = value;
        OnCallAllowMoveBoardRPC?.Invoke(true);
    }

    void SendPendingDiceValue()
    {
        if (pendingDiceValue < 0)
            return;

        int value = pendingDiceValue;
        pendingDiceValue = -1;
        OnCallDiceValueRPC?.Invoke(BoardData.instance.CurrentPlayerTurn, value);
    }

    #endregion

    #region Dice faces

    /// <summary>
    /// Faces: 1 on local up, 6 down, 2 forward, 5 back, 3 right, 4 left (opposite faces add to 7).
    /// The local axes are turned by the Euler angles (Z, then X, then Y, as Unity applies them) and
    /// the face whose axis points up within about 25 degrees is the value; 0 when none does.
    /// </summary>
    public static int ReadDiceValue(Vector3 eulerAngles)
    {
        if (AxisUp(eulerAngles, 0, 1, 0) > 0.9f) return 1;
        if (AxisUp(eulerAngles, 0, 1, 0) < -0.9f) return 6;
        if (AxisUp(eulerAngles, 0, 0, 1) > 0.9f) return 2;
        if (AxisUp(eulerAngles, 0, 0, 1) < -0.9f) return 5;
        if (AxisUp(eulerAngles, 1, 0, 0) > 0.9f) return 3;
        if (AxisUp(eulerAngles, 1, 0, 0) < -0.9f) return 4;
        return 0;
    }

    /// <summary>
    /// The height (y) of the local axis (x, y, z) after the rotation.
    /// </summary>
    static float AxisUp(Vector3 euler, double x, double y, double z)
    {
        double rz = euler.z * Math.PI / 180.0, rx = euler.x * Math.PI / 180.0;
        double y1 = x * Math.Sin(rz) + y * Math.Cos(rz);
        return (float)(y1 * Math.Cos(rx) - z * Math.Sin(rx));
    }

    #endregion
}
