using UnityEngine;

/// <summary>
/// Holds the scene's terrains and shows one of them at a time.
/// </summary>
public class CreateTerrain : MonoBehaviour {
	public GameObject[] terrains;
	public int localCopy;

	public void LoadNewTerrain(int terrain) {
		for (int i = 0; i < terrains.Length; i++) {
			terrains [i].SetActive (i == terrain);
		}
		localCopy = terrain;
	}
}
