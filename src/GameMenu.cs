using UnityEngine;

/// <summary>
/// Pause menu. Escape pauses and resumes, and the menu canvas shows while paused.
/// </summary>
public class GameMenu : MonoBehaviour {
	public bool isPaused;
	public Canvas menu;
	public Instantiation instantiation;

	private void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			isPaused = !isPaused;
		}
		menu.enabled = isPaused;
	}

	// A button can't start a coroutine itself, so the physics button calls this.
	public void enablePhysics() {
		StartCoroutine (instantiation.enablePhysics ());
	}
}
