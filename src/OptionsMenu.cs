/*
 * Options screen. Start fills every control from the shared settings, lists texture pack folders
 * in the dropdown, and maps the current screen width and quality level to indexes shown as text.
 * The step buttons change those indexes within their ranges, and the panel buttons show exactly
 * one of four canvases. applySettings checks the frame limit, applies resolution and quality,
 * copies every control back into the settings, then reloads textures and writes the file, in that
 * order.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour {
	/// <summary>
	/// Even index of a width in resolutionsArray, from 0 to 12; the matching height sits at the
	/// next index.
	/// </summary>
	public int resolutionQuality;
	/// <summary>
	/// Index into graphicsArray that is also passed as the quality level, from 0 to 5.
	/// </summary>
	public int graphicsQuality;
	private bool resolutionFullscreen;
	public Text resolutionText;
	public Text qualityText;
	public Toggle fullscreenToggle;
	public InputField fpsLimit;
	public InputField blockLimit;
	public Toggle showFPS;
	public Toggle showBlock;
	public Slider mouseSensitivity;
	public Toggle showVig;
	public Toggle showBlur;
	public Toggle showAA;
	public Toggle showAO;
	public Slider physicsQuality;
	public Slider musicVolume;
	public Slider sfxVolume;
	public Dropdown texturePacks;
	public Toggle experimentalPhysics;
	public Canvas gen;
	public Canvas vid;
	public Canvas sou;
	public Canvas con;
	public GameObject SettingsTransfer;
	/// <summary>
	/// Seven width and height pairs stored flat: width at even indexes, height right after it.
	/// </summary>
	private int[] resolutionsArray = new int[14];
	private string[] graphicsArray = new string[6];

	void Start() {
		SettingsTransfer = GameObject.FindGameObjectWithTag ("SettingsTransfer");
		
		Application.targetFrameRate = 30;

		fpsLimit.text = ""+SettingsTransfer.GetComponent<SettingsTransfer> ().settings.frames_per_second;
		blockLimit.text = ""+SettingsTransfer.GetComponent<SettingsTransfer> ().settings.block_limit;
		physicsQuality.value = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.physics_quality;
		musicVolume.value = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.music_volume;
		sfxVolume.value = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.sfx_volume;
		showFPS.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_frames_per_second;
		showBlock.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_block_counter;
		mouseSensitivity.value = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.mouse_sensitivity;
		showVig.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_vignette;
		showBlur.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_motion_blur;
		showAA.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AA;
		showAO.isOn = SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AO;
		experimentalPhysics.isOn = SettingsTransfer.GetComponent<SettingsTransfer>().settings.experimental_physics;
		
		//Dynamically add the texture packs to the dropdown
		var dInfo = new DirectoryInfo(Application.dataPath.Substring(0, Application.dataPath.Length - 17)+"TexturePacks");
		var folders = dInfo.GetDirectories();
		// Rises only on folders that don't match, so at the match n is 1 plus the number of
		// folders before it. That equals the option's index when the dropdown holds one option
		// ahead of the added ones.
		var n = 1;
		foreach (DirectoryInfo folder in folders) {
			// The shown name is the folder's full path with its first dataPath.Length - 4
			// characters removed, and this same text is compared with the saved pack name below.
			texturePacks.options.Add(new Dropdown.OptionData((""+folder).Substring(Application.dataPath.Length - 4, (""+folder).Length - (Application.dataPath.Length - 4))));
			if((""+folder).Substring(Application.dataPath.Length - 4, (""+folder).Length - (Application.dataPath.Length - 4)).Equals(SettingsTransfer.GetComponent<SettingsTransfer>().settings.texture_pack))
			{
				texturePacks.value = n;
			}
			else
			{
				n++;
			}
		}

		resolutionsArray[0] = 1024;
		resolutionsArray[1] = 628;
		resolutionsArray[2] = 1152;
		resolutionsArray[3] = 864;
		resolutionsArray[4] = 1280;
		resolutionsArray[5] = 720;
		resolutionsArray[6] = 1366;
		resolutionsArray[7] = 768;
		resolutionsArray[8] = 1600;
		resolutionsArray[9] = 900;
		resolutionsArray[10] = 1680;
		resolutionsArray[11] = 1050;
		resolutionsArray[12] = 1920;
		resolutionsArray[13] = 1080;
		
		graphicsArray[0] = "Lowest";
		graphicsArray[1] = "Low";
		graphicsArray[2] = "Medium";
		graphicsArray[3] = "High";
		graphicsArray[4] = "Very high";
		graphicsArray[5] = "Ultra";

		// Steps by two so only widths are compared. If no width matches, resolutionQuality keeps
		// its current value.
		for(int i = 0; i < resolutionsArray.Length; i += 2) {
			if(Screen.width == resolutionsArray[i]) {
				resolutionQuality = i;
				break;
			}
		}

		resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality+1];

		// The label lookup needs the project's quality levels to fall within the six names, 0 to
		// 5.
		graphicsQuality = QualitySettings.GetQualityLevel();

		qualityText.text = graphicsArray[graphicsQuality];

		if(Screen.fullScreen) {
			fullscreenToggle.isOn = true;
		} else {
			fullscreenToggle.isOn = false;
		}
	}

	/// <summary>
	/// This and the three handlers below each enable one canvas and disable the other three.
	/// </summary>
	public void onGen() {
		sou.enabled = false;
		con.enabled = false;
		vid.enabled = false;
		gen.enabled = true;
	}

	public void onVideo() {
		sou.enabled = false;
		con.enabled = false;
		vid.enabled = true;
		gen.enabled = false;
	}

	public void onSound() {
		sou.enabled = true;
		con.enabled = false;
		vid.enabled = false;
		gen.enabled = false;
	}

	public void onControls() {
		sou.enabled = false;
		con.enabled = true;
		vid.enabled = false;
		gen.enabled = false;
	}

	public void incResolution() {
		// The highest start value allowed is 10, which moves to 12 and shows "1920*1080", so index
		// + 1 never passes 13.
		if (resolutionQuality <= 10) {
			resolutionQuality+=2;
			resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality+1];
		}
	}

	public void decResolution() {
		// The lowest result is 0, "1024*628".
		if (resolutionQuality >= 2) {
			resolutionQuality-=2;
			resolutionText.text = "" + resolutionsArray[resolutionQuality] + "*" + resolutionsArray[resolutionQuality+1];
		}
	}

	public void incQuality() {
		// Stops at 5, the last name in graphicsArray.
		if (graphicsQuality < 5) {
			graphicsQuality++;
			qualityText.text = graphicsArray[graphicsQuality];
		}
	}

	public void decQuality() {
		if (graphicsQuality > 0) {
			graphicsQuality--;
			qualityText.text = graphicsArray[graphicsQuality];
		}
	}

	public void goMainMenu() {
		SceneManager.LoadScene ("menu_scene");
	}

	public void toggleFullscreen() {
		// Only applySettings reads this flag, when it sets the resolution.
		resolutionFullscreen = !resolutionFullscreen;
	}

	/// <summary>
	/// A limit under 10, empty or not a number, is raised to 10.
	/// </summary>
	public void minFPS() {
		if(!int.TryParse(fpsLimit.text, out int fps) || fps < 10) {
			fpsLimit.text = "10";
		}
	}

	public void applySettings() {
		// Must come first so that int.Parse below always gets a valid number: "abc" becomes "10",
		// which parses to 10.
		minFPS();
		Screen.SetResolution (resolutionsArray[resolutionQuality], resolutionsArray[resolutionQuality+1], resolutionFullscreen);
		QualitySettings.SetQualityLevel (graphicsQuality);
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.frames_per_second =  int.Parse(fpsLimit.text);
		// An empty or non-numeric block limit keeps the stored one.
		if (int.TryParse(blockLimit.text, out int blocks)) {
			SettingsTransfer.GetComponent<SettingsTransfer> ().settings.block_limit =  blocks;
		}
		// Slider values are cut down to whole numbers, so 7.9 becomes 7; the same happens to mouse
		// sensitivity below.
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.physics_quality = (int)physicsQuality.value;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.music_volume =  musicVolume.value;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.sfx_volume =  sfxVolume.value;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_frames_per_second =  showFPS.isOn;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_block_counter =  showBlock.isOn;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.mouse_sensitivity =  (int)mouseSensitivity.value;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_vignette =  showVig.isOn;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_motion_blur =  showBlur.isOn;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AA =  showAA.isOn;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.show_AO =  showAO.isOn;
		// The caption is the folder name shown in the dropdown, which ReloadTextures uses to build
		// the pack path.
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.texture_pack = texturePacks.captionText.text;
		SettingsTransfer.GetComponent<SettingsTransfer> ().settings.experimental_physics = experimentalPhysics.isOn;
		// Textures are reloaded from the new pack name before the settings, pack included, are
		// written to the file.
		SettingsTransfer.GetComponent<SettingsTransfer> ().ReloadTextures ();
		SettingsTransfer.GetComponent<SettingsTransfer> ().WriteSettings ();
	}
}
