/*
 * Draws the in-game overlay. At start it reads the shared settings object found by tag, then sets
 * the frame cap, the HUD flags and the post-processing effect switches. It also takes one icon per
 * material from the Instantiation component. Each unpaused frame, Update copies the block count,
 * the limit and both selections from that component, and it takes a new frame-rate sample about
 * once per real second. OnGUI draws the text lines and, unless Instantiation reports physics mode,
 * a left column of preview icons and a bottom row of material icons, each with a marker over the
 * selected entry. Instantiation and PostProcessingBehaviour must sit on this same object.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;

public class GuiDraw : MonoBehaviour {
	private Int32 getCounter;
	private Int32 getMaxCounter;
	public Texture selectedTex;
	private Int32 getSelected;
	public Texture[] texHolder;
	private Int32 previewSelected;
	public Texture[] previewTexHolder;
	/// <summary>
	/// Countdown in real seconds to the next frame-rate sample. It starts at 0, so the first
	/// unpaused frame takes a sample at once.
	/// </summary>
	private float updateFPS;
	/// <summary>
	/// Last sampled frame rate, always a whole number because of the floor below.
	/// </summary>
	private double fpsCounter;
	private Boolean showFPS;
	private Boolean showBlock;
	private Boolean showVig;
	private Boolean showBlur;
	private Boolean showAA;
	private Boolean showAO;
	public GameObject SettingsTransfer;
	public GameMenu pause;

	private void Start() {
		SettingsTransfer = GameObject.FindGameObjectWithTag ("SettingsTransfer");
		Application.targetFrameRate = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.frames_per_second;
		showFPS = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_frames_per_second;
		showBlock = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_block_counter;
		showVig = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_vignette;
		showBlur = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_motion_blur;
		showAA = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AA;
		showAO = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AO;
		// The flags are set on the profile that this object's PostProcessingBehaviour references.
		GetComponent<PostProcessingBehaviour> ().profile.ambientOcclusion.enabled = showAO;
		GetComponent<PostProcessingBehaviour> ().profile.vignette.enabled = showVig;
		GetComponent<PostProcessingBehaviour> ().profile.motionBlur.enabled = showBlur;
		GetComponent<PostProcessingBehaviour> ().profile.antialiasing.enabled = showAA;
		// Icon i is the main texture of material i, so texHolder, sized in the inspector, must be
		// no longer than materialToSpawnArray.
		for (int i = 0; i < texHolder.Length; i++) {
			texHolder [i] = GetComponent<Instantiation> ().materialToSpawnArray [i].GetTexture ("_MainTex");
		}
	}

	private void Update() {
		// While paused, the counters and the frame-rate sample keep their last values.
		if (!pause.isPaused) {
			getCounter = GetComponent<Instantiation> ().get_count;
			getSelected = GetComponent<Instantiation> ().materialToSpawnSelected;
			previewSelected = GetComponent<Instantiation> ().objectToSpawnSelected;
			getMaxCounter = GetComponent<Instantiation> ().maxCounter;

			// Dividing by timeScale turns scaled delta back into real time, so the readout
			// refreshes about once per real second. A frame at timeScale 0 is skipped.
			if (Time.timeScale > 0) {
				updateFPS -= Time.deltaTime / Time.timeScale;
			}
			if (updateFPS < 0) {
				updateFPS = 1;
				// deltaTime is scaled, so timeScale / deltaTime gives real frames per second: at
				// timeScale 0.5 with 0.008 scaled seconds (0.016 real), floor(0.5 / 0.008) = 62.
				fpsCounter = Mathf.Floor (Time.timeScale / Time.deltaTime);
			}
		} 
	}

	private void OnGUI() {
		if (!pause.isPaused) {
			if (showBlock) {
				GUI.Label (new Rect (10, 5, 250, 20), "Number of blocks: " + getCounter + " / " + getMaxCounter);
			}
			if (showFPS) {
				// When timeScale is 0 there is no frame rate to divide out, so 0 is printed directly.
				if (Time.timeScale > 0) {
					GUI.Label (new Rect (10, 20, 250, 30), "Frames per second: " + fpsCounter);
				} else {
					GUI.Label (new Rect (10, 20, 250, 30), "Frames per second: 0");
				}
			}
			// Icons and markers are hidden in physics mode, and only the text lines remain.
			if (!GetComponent<Instantiation> ().isPhysx) {
				for (int i = 0; i < previewTexHolder.Length; i++) {
					// Icons are 48 px with a 58 px pitch. For 5 icons the factor runs from -2.5 to
					// 1.5, and the +5 makes up for the missing gap after the last icon, so the
					// column spans -140 to +140 around mid-height.
					GUI.DrawTexture (new Rect (27, Screen.height / 2 + 5 + 58 * (-Mathf.Floor (previewTexHolder.Length) / 2 + i), 48, 48), previewTexHolder [i], ScaleMode.ScaleToFit, true, 0);
				}
				// The marker uses the same position formula with the selected index, and it is
				// drawn after the icons so it lies over them.
				GUI.DrawTexture (new Rect (27, Screen.height / 2 + 5 + 58 * (-Mathf.Floor (previewTexHolder.Length) / 2 + previewSelected), 48, 48), selectedTex, ScaleMode.ScaleToFit, true, 0);
				for (int i = 0; i < texHolder.Length; i++) {
					// The same centring applied horizontally, 75 px above the bottom edge.
					GUI.DrawTexture (new Rect (Screen.width / 2 + 5 + 58 * (-Mathf.Floor (texHolder.Length) / 2 + i), Screen.height - 75, 48, 48), texHolder [i],ScaleMode.ScaleToFit,true,0);
				}
				GUI.DrawTexture (new Rect (Screen.width / 2 + 5 + 58 * (-Mathf.Floor (texHolder.Length) / 2 + getSelected), Screen.height - 75, 48, 48), selectedTex, ScaleMode.ScaleToFit, true, 0);
			}
		}
	}
}
