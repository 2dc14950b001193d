/*
 * Drives the Animator on this object and turns the ends of camera animations into static events.
 * BoardEntryAnimationCompleted switches the Animator off before it announces that the play scene
 * has loaded, passing the profile's rejoin flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraController : MonoBehaviour {
	public delegate void PlaySceneLoaded(bool isRejoin);

	public static event PlaySceneLoaded OnPlaySceneLoaded;

	public delegate void StartCameraAnimationEvent();

	public static event StartCameraAnimationEvent OnStartCameraAnimation;

	public delegate void ReverseAnimationCompletedEvent();

	public static event ReverseAnimationCompletedEvent OnReverseAnimationCompleted;
	public delegate void AnimationCompletedEvent();

	public static event AnimationCompletedEvent OnAnimationCompleted;

	protected static Config.CameraAnimations currentAnimation = Config.CameraAnimations.IDEAL;
	protected float speed;

	void Awake()
	{
	}
	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void BoardEntryAnimationCompleted()
	{
		SetAnimatorOnOff(false);

        OnPlaySceneLoaded(UserProfileModel.instance.FromRejoinRoom);
	}

	/// <summary>
	/// The parameter is an object so it can be passed as untyped data, but anything other than a
	/// boxed bool throws an InvalidCastException.
	/// </summary>
	protected void SetAnimatorOnOff(object _on)
	{
		bool on = (bool)_on;
		GetComponent<Animator>().enabled = on;
	}

	protected void PlayCameraAnimation(object data)
	{
		// The data's ToString result is used as the name of the Animator state to play.
		GetComponent<Animator>().Play(data.ToString());
	}

	protected void StartCameraAnimation()
	{
		OnStartCameraAnimation();
	}

	private void ReverseAnimationCompleted()
	{
		// Only a speed of exactly -1 counts as the reverse run; any other speed leaves the
		// Animator on and raises nothing.
		if (speed == -1f)
		{
			SetAnimatorOnOff(false);
			OnReverseAnimationCompleted();
		}
	}

	public void AnimationCompleted()
	{
		OnAnimationCompleted();
	}
}
