using UnityEngine;

/// <summary>
/// The throw: when a die is made throwable (dice zoom played, or a re-roll) it leaves the fall
/// position towards its board spot with a force and a random spin.
/// </summary>
public partial class DiceSwipeControl
{
  Quaternion initRot;
  Quaternion startRotation;
  Vector3 positionToFallFrom;

  /// <summary>
  /// Subscribed after Awake's MakeDiceThrowable, so the die is already at the fall position.
  /// </summary>
  void OnEnable() {
    ZoomCamera.OnDiceZoomPlayed += ThrowDice;
    LorvoNex.RollDiceView.OnReRollDice += ThrowDice;
  }

  void OnDisable() {
    ZoomCamera.OnDiceZoomPlayed -= ThrowDice;
    LorvoNex.RollDiceView.OnReRollDice -= ThrowDice;
  }

  void ThrowDice() {
    transform.rotation = startRotation;
    Rigidbody body = GetComponent<Rigidbody>();
    Vector3 direction = PositionOnBoard - positionToFallFrom;
    body.AddForce(direction * (forceAmount / Mathf.Max(direction.magnitude, 0.01f)), forceMode);
    body.AddTorque(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * torqueAmount, forceMode);
  }
}
