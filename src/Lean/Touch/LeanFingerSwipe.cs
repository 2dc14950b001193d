/*
 * Holds only a serializable UnityEvent subclass whose listeners receive a Vector2.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	public class LeanFingerSwipe : MonoBehaviour
	{
		[System.Serializable] public class Vector2Event : UnityEvent<Vector2> {}
	}
}
