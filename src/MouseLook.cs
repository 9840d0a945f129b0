/*
 * Turns the object with the mouse while the menu isn't paused, using the sensitivity from the
 * shared settings. Yaw is added to the current angle. Pitch builds up in a field clamped to ±85
 * and is applied negated. Pausing frees and shows the cursor, and each unpaused frame locks it
 * again.
 */
using System;
using UnityEngine;

public class MouseLook : MonoBehaviour {
	public Single sensitivity = 1F;
	public Single minimumX = -360F;
	public Single maximumX = 360F;
	public Single minimumY = -85F;
	public Single maximumY = 85F;
	private Single rotationY;
	public GameMenu pause;
	public GameObject SettingsTransfer;

	private void Start() {
		SettingsTransfer = GameObject.FindGameObjectWithTag ("SettingsTransfer");
		if (GetComponent<Rigidbody> ()) {
			GetComponent<Rigidbody>().freezeRotation = true;
		}
		sensitivity = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.mouse_sensitivity;
	}

	private void Update() {
		if (!pause.isPaused) {
			float rotationX = transform.localEulerAngles.y + Input.GetAxis ("Mouse X") * sensitivity;

			rotationY += Input.GetAxis ("Mouse Y") * sensitivity;
			// Clamping the running total stops the view flipping over at the top or bottom.
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			transform.localEulerAngles = new Vector3 (-rotationY, rotationX, 0);
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		} else {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

	}
}
