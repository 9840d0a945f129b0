/*
 * Drives the menu scenes through Run and checks what they leave behind: the options file written
 * on a first start and read on later ones, the scenes each button loads, the update text fetched
 * over HTTP or its fallback, and the sign-in button's state and stored value.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GameJolt.API;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	[Fact]
	public void FirstStartWritesTheDefaultsAndLaterStartsReadThem() {
		Run("show");
		string[] lines = File.ReadAllLines("Options.ini");
		Assert.Equal(14, lines.Length);
		Assert.Equal("{\"frames_per_second\":30,", lines[0]);
		Assert.Contains("\"texture_pack\":\"Default\",", lines);
		// Only the stored frame rate changes on disk, so the 45 shown next must come from reading
		// the file, not from fresh defaults.
		File.WriteAllText("Options.ini", File.ReadAllText("Options.ini").Replace(":30,", ":45,"));

		Run("", "MainMenu.goOptions");
		Assert.Equal("45", Find<OptionsMenu>().fpsLimit.text);
	}

	[Fact]
	public void MenuButtonsLoadTheirScenesKeepingOneSettingsObject() {
		string printed = Run("", "MainMenu.goOptions show", "OptionsMenu.goMainMenu show", "show", "MainMenu.goPlay show");
		Assert.Contains("scene options_scene", printed);
		Assert.Contains("scene menu_scene", printed);
		Assert.Contains("scene game_scene", printed);
		Assert.Single(Object.FindObjectsOfType(typeof(SettingsTransfer)));

		Assert.Contains("scene credits_scene", Run("MainMenu.goCredits show"));
		// After MainMenu.Quit the later show prints no scene, so quitting ends the run there.
		Assert.DoesNotContain("scene", Run("MainMenu.Quit", "MainMenu.goPlay show"));
	}

	[Fact]
	public void UpdateLogShowsTheDownloadedTextOrTheFallback() {
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		IWebProxy system = HttpClient.DefaultProxy;
		// Port 0 lets the system pick a free port; as the default HTTP proxy, this listener
		// receives the update request with its absolute URL in the request line, which the
		// StartsWith check reads.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
		try {
			Task<string> request = Task.Run(() => {
				using TcpClient client = proxy.AcceptTcpClient();
				StreamReader reader = new StreamReader(client.GetStream());
				string first = reader.ReadLine();
				// Skips the headers up to the blank line; the reply's Content-Length of 9 is the
				// byte length of "Version 2".
				while (reader.ReadLine() != "") {
				}
				client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 9\r\nConnection: close\r\n\r\nVersion 2"));
				return first;
			});
			Run("", "");
			Assert.Equal("Version 2", Find<MainMenu>().updateText.GetComponent<Text>().text);
			Assert.StartsWith("GET http://updates.example/", request.Result);

			proxy.Stop();
			Run("", "");
			Assert.Equal(" Update log not found.", Find<MainMenu>().updateText.GetComponent<Text>().text);
		} finally {
			// The default proxy is process-wide, so it is put back even when an assertion throws.
			HttpClient.DefaultProxy = system;
			proxy.Stop();
		}
	}

	[Fact]
	public void LoginSignsInOnceStoresTheFirstLoginAndAClosedWindowShowsLogin() {
		Run("", "MainMenu.Gamejolt", "", "");
		Assert.Equal(("Login", true), (Find<MainMenu>().login.GetComponentInChildren<Text>().text, Find<MainMenu>().login.interactable));

		Run("", "MainMenu.Gamejolt", "alice tok", "MainMenu.goOptions", "OptionsMenu.goMainMenu");
		Assert.Equal(("alice", false), (Find<MainMenu>().login.GetComponentInChildren<Text>().text, Find<MainMenu>().login.interactable));
		string stored = null;
		// Reads the local entry under the signed-in name; getting "0" shows that the first login
		// stored a value.
		DataStore.Get("{\"type\":\"local\",\"key\":\"alice\",\"value\":\"-1\"}", true, value => stored = value);
		Assert.Equal("0", stored);
	}
}
