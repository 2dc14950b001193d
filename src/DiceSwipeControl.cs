/*
 * Drives one networked die through a throw. Awake assigns an id from a static counter, announces
 * the die and subscribes to events that reset or arm it. Each Update first checks for pending
 * Photon ownership, then runs RollDice. An armed die sets forceApplied and starts a wait; once its
 * Rigidbody sleeps or the wait ends, OnDiceRollCompleted fires and a second wait begins. After the
 * board signals grounding, sleep or that wait raises OnDiceGrounded. ownershipStatus, count and
 * objCnt are static and shared by all dice.
 */
using UnityEngine;

public partial class DiceSwipeControl : MonoBehaviour {
  /// <summary>
  /// Awake takes this as the id and then increments it; OnDestroy decrements it.
  /// </summary>
  static int objCnt = 1;
  bool isDiceRotateOn = false;
  bool isDiceThrowable = false;
  float initXpose;
  float t = 0.5f;
  private Camera dicePlayCam;
  private static bool isDiceCreatedCalled = false;
  public delegate void DiceRollCompleted();
  public static event DiceRollCompleted OnDiceRollCompleted;
  public delegate void DiceGrounded(GameObject obj);
  public static event DiceGrounded OnDiceGrounded;
  public delegate void SetDiceValue(GameObject obj);
  public static event SetDiceValue OnSetDiceValue;
  public delegate void AddDiceToList(GameObject obj);
  public static event AddDiceToList OnAddDiceToList;
  public delegate void RemoveDiceFromList(GameObject obj);
  public static event RemoveDiceFromList OnRemoveDiceFromList;
  public delegate void OwnershipReceived(int currentTurn);
  public static event OwnershipReceived OnOwnershipReceived;
  public delegate void DiceCreatedAndAvailable();
  public static event DiceCreatedAndAvailable OnDiceCreatedAndAvailable;
  [SerializeField] private GameObject diceClone;
  private GameObject diceParent;
  [SerializeField] private float forceAmount = 10f;
  [SerializeField] private float torqueAmount = 100f;
  [SerializeField] private ForceMode forceMode = ForceMode.VelocityChange;
  private bool forceApplied = false;
  float distToGround;
  private int id;
  bool isColliderMoved = false;
  private bool isGrounded = false;
  public enum OwnershipStatus {
    NONE,
    OWNED,
    WAITING,
  }
  /// <summary>
  /// Shared by all dice: the first to see local ownership sets OWNED for every die.
  /// </summary>
  public static OwnershipStatus ownershipStatus;
  private Config.DiceType diceType;
  bool isForcedToSleep = false;
  bool isForcedToGround = false;
  CoroutineWorker sleepCoroutine;
  CoroutineWorker groundedCoroutine;
  public static int count = 0;
  private Vector3 PositionOnBoard {
    get {
      return DiceController.instance.StartPosition(id);
    }
  }
  private void Awake() {
    dicePlayCam = Camera.main;
    id = objCnt;
    // The first die created gets id 1, which selects its start position and rotation.
    objCnt++;
    initRot = gameObject.transform.rotation;
    ownershipStatus = OwnershipStatus.NONE;
    BoardController.OnResetDice += SetDiceForTurn;
    BoardController.OnSetDiceGrounded += DiceIsGrounded;
    ZoomCamera.OnDiceZoomPlayed += MakeDiceThrowable;
    LorvoNex.RollDiceView.OnReRollDice += MakeDiceThrowable;
    BoardController.OnSetSpecialDice += ConvertDiceToSpecialDice;
    SyncDice.OnResetDicePosition += SetDiceOnBoardRotation;
    diceClone = this.gameObject;
    // Raised without a null check, so a listener must be subscribed before any die awakes.
    OnAddDiceToList(this.gameObject);
  }
  private void OnDestroy() {
    objCnt--;
    // Lets the next die with id 2 raise OnDiceCreatedAndAvailable again.
    isDiceCreatedCalled = false;
    // The events are static and would otherwise keep calling this destroyed die.
    BoardController.OnResetDice -= SetDiceForTurn;
    BoardController.OnSetDiceGrounded -= DiceIsGrounded;
    ZoomCamera.OnDiceZoomPlayed -= MakeDiceThrowable;
    LorvoNex.RollDiceView.OnReRollDice -= MakeDiceThrowable;
    BoardController.OnSetSpecialDice -= ConvertDiceToSpecialDice;
    SyncDice.OnResetDicePosition -= SetDiceOnBoardRotation;
    if (OnRemoveDiceFromList != null) {
      OnRemoveDiceFromList(this.gameObject);
    }
  }
  // Start is called before the first frame update
  void Start() {
    startRotation = DiceController.instance.StartRotation(id);
    positionToFallFrom = DiceController.instance.FallPosition;
    SetDiceParent();
    // Only the die with id 2 raises this, and only once until a die is destroyed.
    if (!isDiceCreatedCalled && id == 2) {
      OnDiceCreatedAndAvailable();
      isDiceCreatedCalled = true;
    }
  }

  private void SetDiceParent() {
    gameObject.transform.SetParent(DiceModel.instance._startPosition[0].parent);
  }

  private void SetDiceForTurn() {
    forceApplied = false;
    isGrounded = false;
    if (diceClone != null) {
      diceClone.SetActive(true);
    }
    ResetDice(PositionOnBoard);
  }
  private void SetDiceOnBoardRotation() {
    ResetDice(PositionOnBoard);
  }
  private void MakeDiceThrowable() {
    ResetDice(positionToFallFrom);
    isDiceThrowable = true;
  }
  private void Update() {
    if (ownershipStatus == OwnershipStatus.WAITING) {
      if (GetComponent<Photon.Pun.PhotonView>().Owner == Photon.Pun.PhotonNetwork.LocalPlayer) {
        count++;
        ownershipStatus = OwnershipStatus.OWNED;
        // count only grows in this class, so only the first ownership gain raises
        // OnOwnershipReceived.
        if (count > 1) {
          return;
        }
        OnOwnershipReceived(BoardData.instance.CurrentPlayerTurn);
      }
    }
    RollDice();
  }

  public void RollDice() {
    if (forceApplied) {
      // Completion comes from the Rigidbody sleeping or from the wait forcing it.
      if (GetComponent<Rigidbody>().IsSleeping() || isForcedToSleep) {
        OnDiceRollCompleted();
        isForcedToSleep = false;
        // The pending wait is destroyed so its callback cannot set the force flag during a later
        // roll.
        if (sleepCoroutine != null) {
          sleepCoroutine.StopAllCoroutines();
          Destroy(sleepCoroutine.gameObject);
        }
        WaitAndCheckIsGrounded();
        forceApplied = false;
      }
    }
    if (isGrounded) {
      if (GetComponent<Rigidbody>().IsSleeping() || isForcedToGround) {
        isGrounded = false;
        isForcedToGround = false;
        if (groundedCoroutine != null) {
          groundedCoroutine.StopAllCoroutines();
          Destroy(groundedCoroutine.gameObject);
        }
        OnDiceGrounded(this.gameObject);
      }
    }
    // MakeDiceThrowable arms the die. The flag is consumed here, so each arming starts exactly one
    // roll, checked from the next frame on.
    if (!isDiceThrowable)
      return;
    Debug.Log("is dice throwable : " + isDiceThrowable.ToString());
    forceApplied = true;
    isDiceThrowable = false;
    WaitAndCheckIsSleeped();
    Utils.PlaySound("DiceRoll");
  }

  private void OnCollisionEnter(Collision collision) {
  }

  void WaitAndCheckIsSleeped() {
    Debug.Log("WaitAndCheckIsSleeped");
    var coroutineWorker = Utils.CreateCoroutineWorker();
    coroutineWorker.OnCoroutineCompleted += CompleteDiceRollForcefully;
    // When the wait of 3 ends, the roll is forced to finish even if the die never sleeps.
    coroutineWorker.StartWaitCoroutine(3);
    sleepCoroutine = coroutineWorker;
  }
  void WaitAndCheckIsGrounded() {
    Debug.Log("WaitAndCheckIsGrounded");
    var coroutineWorker = Utils.CreateCoroutineWorker();
    coroutineWorker.OnCoroutineCompleted += CompleteDiceGroundedForcefully;
    coroutineWorker.StartWaitCoroutine(3);
    groundedCoroutine = coroutineWorker;
  }

  void CompleteDiceGroundedForcefully(object data) {
    Debug.Log("CompleteDiceGroundedForcefully");
    isForcedToGround = true;
  }
  void CompleteDiceRollForcefully(object data) {
    Debug.Log("CompleteDiceRollForcefully");
    isForcedToSleep = true;
  }
  private void ResetDice(Vector3 startPosition, bool setRotation = false) {
    Debug.Log("ResetDice");

    // Clearing isGrounded drops any pending grounded check before the die is placed and
    // reactivated.
    isGrounded = false;
    diceClone.transform.localScale = Vector3.one;

    diceClone.transform.position = startPosition;

    diceClone.SetActive(true);
  }
  void DiceIsGrounded() {
    Debug.Log("DiceIsGrounded");
    isGrounded = true;
  }

  void ConvertDiceToSpecialDice() {
    diceType = Config.DiceType.SPECIAL;
    // Only the type and material change; the roll state is kept.
    GetComponent<Renderer>().material = DiceModel.instance.specialDiceMaterial;
  }

}
