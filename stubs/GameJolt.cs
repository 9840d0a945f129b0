// Stand-in for the Game Jolt API client (GameJolt.API, GameJolt.UI), with only the members that the
// game's scripts call. No server is asked: the sign-in window reads one line "name token" from
// standard input, and the data store keeps its values in memory for the run.
using System;
using System.Collections.Generic;

namespace GameJolt.API {
	public class User {
		public string Name;
	}

	public class Manager {
		public static readonly Manager Instance = new Manager();
		public User CurrentUser;
	}

	public static class DataStore {
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		/// <summary>Answers the value, or null for a key with no value.</summary>
		public static void Get(string key, bool global, Action<string> callback) {
			callback(values.TryGetValue(key, out string value) ? value : null);
		}

		public static void Set(string key, string value, bool global, Action<bool> callback) {
			values[key] = value;
			callback(true);
		}
	}
}

namespace GameJolt.UI {
	public class Manager {
		public static readonly Manager Instance = new Manager();

		/// <summary>Signs in the user of the line "name token"; anything less is a closed window.</summary>
		public void ShowSignIn(Action<bool> callback) {
			string[] words = (Console.ReadLine() ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 2) {
				API.Manager.Instance.CurrentUser = new API.User { Name = words[0] };
			}
			callback(words.Length == 2);
		}
	}
}
