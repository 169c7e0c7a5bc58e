/*
 * Recenters the seated VR view one second after start and whenever C or joystick button 7 is
 * pressed, then refreshes the child CameraHeight baseline and invokes callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ResetView : MonoBehaviour
{
	public static ResetView instance;

	[SerializeField]
	private Transform steamCamera;	//Reference to the SteamVR camera for the recenter
	
	[SerializeField]
	private Transform cameraRig;	//Reference to the SteamVR camera rig for the recenter

	public UnityEvent callback;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A second copy removes only this component, not its GameObject.
			Destroy(this);
		}
	}

	private void Start()
	{
		Invoke("Recenter", 1.0f);
	}

	public void Recenter()
	{
		StartCoroutine(CallRecenter());
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
		{
			StartCoroutine(CallRecenter());
		}
	}
	
	public IEnumerator CallRecenter()
	{
		yield return new WaitForEndOfFrame();
		ResetSeatedPos();
		GetComponentInChildren<CameraHeight>().Recenter(); //Update Camera in VR
		callback.Invoke();
	}
	
	private void ResetSeatedPos() //Update for the SteamCamera
	{
		if(steamCamera != null && cameraRig != null)
		{
			float currentHeadYOrientation = steamCamera.rotation.eulerAngles.y;
			// Turning the rig by minus the head yaw leaves the head facing world forward, and the
			// position set below puts the camera at world x and z zero, keeping its height.
			cameraRig.Rotate(0,-currentHeadYOrientation, 0);

			Vector3 vectorUnderCamera = steamCamera.position - cameraRig.position;
			float heightOfCamera = steamCamera.position.y;
			cameraRig.position = -vectorUnderCamera + Vector3.up * heightOfCamera;
			Debug.Log("Seat recentered!");
		}
		else
		{
			Debug.Log("Error: SteamVR objects not found!");
		}
	}
}
