/*
 * Sets up the main menu: it frees unused assets, picks a graphics tier, caps the frame rate at 30
 * and loads an update log into a label in the background. The buttons load scenes by name or quit.
 * A successful sign-in shows the user's name on the disabled login button and, the first time,
 * stores "0" under a key built from that name.
 */
using System.Collections;
using GameJolt.API;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	public GameObject updateText;
	public Button login;

	private void Start()
	{		
		Resources.UnloadUnusedAssets();
		Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier1;
		
		// A session that is already signed in gets the same disabled, named button that a
		// successful sign-in produces.
		if (Manager.Instance.CurrentUser != null)
		{
			login.GetComponentInChildren<Text>().text = Manager.Instance.CurrentUser.Name;
			login.interactable = false;
		}
		
		Application.targetFrameRate = 30;
		
		// Runs as a coroutine so Start returns while the download is still going.
		StartCoroutine(RetrieveText("http://updates.example/Sandbox_Play_files/update.txt"));
	}

	public void goPlay() {
		SceneManager.LoadScene ("game_scene");
	}

	public void goOptions() {
		SceneManager.LoadScene ("options_scene");
	}

	public void goCredits() {
		SceneManager.LoadScene ("credits_scene");
	}

	public void Quit() {
		Application.Quit ();
	}

	public void Gamejolt()
	{
		GameJolt.UI.Manager.Instance.ShowSignIn(success => {
			if (success)
			{
				Debug.Log("The user signed in!");
				login.GetComponentInChildren<Text>().text = Manager.Instance.CurrentUser.Name;
				login.interactable = false;
				// The key is a JSON text that contains the user name. A null value means nothing
				// is stored yet, so only then is "0" written, and the write's result is ignored.
				DataStore.Get("{\"type\":\"local\",\"key\":\""+Manager.Instance.CurrentUser.Name+"\",\"value\":\"-1\"}", true, value =>
				{
					if(value == null)
					{
						Debug.Log("First time login");
						DataStore.Set("{\"type\":\"local\",\"key\":\""+Manager.Instance.CurrentUser.Name+"\",\"value\":\"-1\"}", "0", true, setSuccess =>
						{
						});
					}
				});
			}
			else
			{
				login.GetComponentInChildren<Text>().text = "Login";
				Debug.Log("The user failed to signed in or closed the window :(");
			}
		});
	}

	private IEnumerator RetrieveText(string url)
	{
		var lookup = new WWW(url);
		// Waits until the request finishes. Any error text selects the fallback message.
		yield return lookup;
        
		if (string.IsNullOrEmpty(lookup.error))
		{
			updateText.GetComponent<Text>().text = lookup.text;
		}
		else
		{
			updateText.GetComponent<Text>().text = " Update log not found.";
		}
	}
}
