/*
 * Each physics step moves the object 1.2 units with Left Shift, 0.1 with Left Control and 0.3
 * otherwise. Q and E move it down and up, and the axes move it relative to the main camera.
 */
using System;
using UnityEngine;

public class Movement : MonoBehaviour {
	private Single speed = 5F;

	private void FixedUpdate()
	{
		if (Input.GetKey (KeyCode.LeftShift))
		{
			speed = 1.2f;
		} else if (Input.GetKey (KeyCode.LeftControl)) {
			speed = 0.1f;
		} else {
			speed = 0.3f;
		}

		if (Input.GetKey(KeyCode.Q))
		{
			transform.Translate(-Vector3.up * speed);
		}

		if (Input.GetKey(KeyCode.E))
		{
			transform.Translate(Vector3.up * speed);
		}

		transform.Translate (Input.GetAxisRaw ("Horizontal") * speed, 0, Input.GetAxisRaw ("Vertical") * speed, Camera.main.transform);
    }
}
