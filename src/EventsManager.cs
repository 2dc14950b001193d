/*
 * Declares static camera switch, rotate and zoom events. Only the switch event is raised here, by
 * the public CameraSwitchEvent method.
 */
using UnityEngine;

public class EventsManager : MonoBehaviour {
	public delegate void CameraSwitchAction();

	public delegate void ZoomAction();

	public delegate void RotateAction();

	public static event CameraSwitchAction OnCameraSwitch;

	public static event RotateAction OnRotate;

	public static event ZoomAction OnZoom;



	void Start()
	{
	}

	void Update()
	{
		
	}

	public void CameraSwitchEvent()
	{
		OnCameraSwitch();		
	}

	public void ZoomEvent()
	{
	}
}
