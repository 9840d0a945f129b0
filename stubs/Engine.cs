// Stand-in for the Unity engine's core (namespaces UnityEngine and UnityEngine.SceneManagement):
// the registry of live objects, components, the frame loop with coroutines, and scene loading, with
// only the members that the game's scripts and the example host call. It is not the engine: nothing
// is drawn, and scenes are built by the host's code in place of scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public string name { get; set; } = "";

		// A destroyed object compares equal to null and converts to false, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object other && this == other;
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Copies the object with its children and each component field for field.</summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject copy = Copy(original as GameObject, null);
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.eulerAngles = Vector3.zero;
			return copy as T;
		}

		static GameObject Copy(GameObject source, Transform parent) {
			GameObject copy = new GameObject(source.name) { tag = source.tag };
			copy.SetActive(source.activeSelf);
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localEulerAngles = source.transform.localEulerAngles;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					Component clone = (Component)c.MemberwiseClone();
					clone.gameObject = copy;
					if (clone is MonoBehaviour b) {
						b.started = false;
					}
					copy.components.Add(clone);
				}
			}
			foreach (Transform child in source.transform.children) {
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		/// <summary>Removes an object with its children, or a component, at once.</summary>
		public static void Destroy(Object o) {
			if (o is GameObject g) {
				foreach (Transform child in g.transform.children.ToArray()) {
					Destroy(child.gameObject);
				}
				g.transform.parent = null;
				Engine.objects.Remove(g);
			} else if (o is Component c) {
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o) {
			((o as GameObject) ?? ((Component)o).gameObject).kept = true;
		}

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.objects) {
				if (g.activeInHierarchy) {
					found.AddRange(g.components.FindAll(type.IsInstanceOfType));
				}
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool kept;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return default;
		}

		public T[] GetComponents<T>() {
			return components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		public T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; i++) {
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			Engine.StartRoutine(this, routine);
		}
	}

	/// <summary>Resumes a coroutine on a later frame.</summary>
	public class WaitForEndOfFrame {
	}

	/// <summary>
	/// The host's side: what the engine's player does. The host registers a builder for each scene,
	/// loads the first one and calls Frame once per frame.
	/// </summary>
	public static class Engine {
		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
		}

		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string scene;
		public static bool quit;
		static readonly List<Routine> routines = new List<Routine>();
		static int frame;

		/// <summary>Starts afresh: no objects, and every setting as at the program's start.</summary>
		public static void Reset() {
			objects.Clear();
			routines.Clear();
			quit = false;
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			Application.targetFrameRate = -1;
			Screen.SetResolution(800, 600, false);
			QualitySettings.SetQualityLevel(0);
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			Physics.defaultSolverIterations = 6;
			Input.Set(new string[0], new Dictionary<string, float>());
			GameJolt.API.Manager.Instance.CurrentUser = null;
			GameJolt.API.DataStore.values.Clear();
		}

		/// <summary>Takes an object out of the scene, to serve as an asset that is copied.</summary>
		public static void Prefab(GameObject g) {
			objects.Remove(g);
			foreach (Transform child in g.transform.children) {
				Prefab(child.gameObject);
			}
		}

		internal static void Load(string name) {
			foreach (GameObject g in objects.ToArray()) {
				if (!g.destroyed && g.transform.parent == null && !g.kept) {
					Object.Destroy(g);
				}
			}
			scene = name;
			scenes[name]();
		}

		/// <summary>One frame: Start, FixedUpdate, Update, the coroutines, then OnGUI.</summary>
		public static void Frame() {
			frame++;
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour))) {
				scripts.Add((MonoBehaviour)o);
			}
			foreach (MonoBehaviour b in scripts.FindAll(b => !b.started && b.enabled)) {
				b.started = true;
				Call(b, "Start");
			}
			Call(scripts, "FixedUpdate");
			Call(scripts, "Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.frame < frame) {
					Step(r);
				}
			}
			GUI.drawn.Clear();
			Call(scripts, "OnGUI");
		}

		static void Call(List<MonoBehaviour> scripts, string method) {
			foreach (MonoBehaviour b in scripts) {
				if (b.started && b.enabled) {
					Call(b, method);
				}
			}
		}

		static void Call(MonoBehaviour b, string method) {
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && b != null && b.gameObject.activeInHierarchy) {
				try {
					m.Invoke(b, null);
				} catch (TargetInvocationException e) {
					Report(e.InnerException);
				}
			}
		}

		/// <summary>An exception in a script is written out and the frame goes on, as in the engine.</summary>
		public static void Report(Exception e) {
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator body) {
			Routine r = new Routine { owner = owner, body = body, frame = frame };
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r) {
			try {
				if (r.owner != null && r.body.MoveNext()) {
					r.frame = frame;
					return;
				}
			} catch (Exception e) {
				Report(e);
			}
			routines.Remove(r);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>Drops every object not kept by DontDestroyOnLoad and builds the scene.</summary>
		public static void LoadScene(string name) {
			Engine.Load(name);
		}
	}
}
