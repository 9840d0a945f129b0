// Stand-in for the Unity engine's input, time, application, web request, JSON and audio
// (UnityEngine, UnityEngine.Audio), with only the members that the game's scripts and the example
// host call. The host sets the keys and axes of each frame; WWW makes a real HTTP GET; no sound is
// played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine {
	public enum KeyCode {
		E,
		F,
		Q,
		R,
		Z,
		Escape,
		LeftShift,
		LeftControl
	}

	public static class Input {
		static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// The host's call before each frame: the keys and mouse buttons held (KeyCode names such as
		/// LeftShift and Mouse0, or the engine's string names such as "1") and the axes' values.
		/// </summary>
		public static void Set(IEnumerable<string> keys, Dictionary<string, float> axisValues) {
			before = held;
			held = new HashSet<string>(keys);
			axes = axisValues;
		}

		public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
		public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
		public static bool GetKeyDown(string name) => held.Contains(name) && !before.Contains(name);
		public static bool GetMouseButtonDown(int button) => GetKeyDown("Mouse" + button);
		public static bool GetMouseButtonUp(int button) => before.Contains("Mouse" + button) && !held.Contains("Mouse" + button);
		public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
		public static float GetAxisRaw(string name) => GetAxis(name);
	}

	public static class Time {
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;

		/// <summary>
		/// A frame lasts one frame-rate step (60 a second when unset), scaled; rounded down, so that
		/// timeScale / deltaTime gives the whole frame rate.
		/// </summary>
		public static float deltaTime => MathF.BitDecrement(timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
	}

	public static class Application {
		public static int targetFrameRate = -1;

		/// <summary>The data folder of a build in the current folder; the game folder is its parent.</summary>
		public static string dataPath => Directory.GetCurrentDirectory() + "/Sandbox_Game_Data";

		/// <summary>Tells the host to stop.</summary>
		public static void Quit() {
			Engine.quit = true;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	/// <summary>Public fields to and from JSON, handed on to System.Text.Json.</summary>
	public static class JsonUtility {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	/// <summary>A real HTTP GET through the system's proxy settings, done before the coroutine resumes.</summary>
	public class WWW {
		public string text;
		public string error;

		public WWW(string url) {
			try {
				using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				text = client.GetStringAsync(url).Result;
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}
	}

	public class AudioSource : Behaviour {
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) {
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) {
			return parameters.TryGetValue(name, out value);
		}
	}
}
