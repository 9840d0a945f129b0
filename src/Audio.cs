/*
 * Reads the saved music and effects volumes when the scene starts and sets them on the mixer's
 * "musicVol" and "sfxVol" parameters, which the two setters also change directly.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Audio : MonoBehaviour {
	public AudioMixer masterMixer;
	public GameObject SettingsTransfer;

	void Start() {
		SettingsTransfer = GameObject.FindGameObjectWithTag ("SettingsTransfer");
		setMusic (SettingsTransfer.GetComponent<SettingsTransfer> ().settings.music_volume);
		setSFX (SettingsTransfer.GetComponent<SettingsTransfer> ().settings.sfx_volume);
	}

	public void setSFX(float vol) {
		masterMixer.SetFloat ("sfxVol", vol);
	}

	public void setMusic(float vol) {
		masterMixer.SetFloat ("musicVol", vol);
	}
}
