// The host's part, as the engine's player and scene files would do it: builds the game's scenes from
// its classes and blank placeholder assets, loads menu_scene, and runs one frame for each line of
// standard input (keys held, axes, button presses, typed fields, show), until the input ends or the
// game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the assets built once in Start; the scene builders below read them on every scene load, so
/// each load of a scene gets fresh objects that share the same materials, shapes and prefabs.
/// </summary>
public static class Game {
	/// <summary>
	/// Thirteen block materials; GameScene also sizes GuiDraw's texHolder from this array's length.
	/// </summary>
	static Material[] materials;
	static Texture2D[] defaultTextures;
	static GameObject[] shapes;
	static Texture[] icons;
	static GameObject ball, bomb;
	static AudioMixer mixer;

	public static void Main() {
		Run();
	}

	/// <summary>Starts the game and plays the lines of standard input.</summary>
	public static void Run() {
		// Start has to come first, because Engine.Reset clears the object list that every new
		// GameObject joins.
		Start();
		string line;
		// Quit is checked before the next line is read, so no line is taken after the game quits.
		// Any sign-in window reads from the same standard input, so an action that opens it takes
		// the following line as its "name token".
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Frame(line);
		}
	}

	public static void Start() {
		Engine.Reset();
		string[] names = { "brick", "rock", "wood", "metal", "glass", "sand", "tree" };
		materials = new Material[13];
		defaultTextures = new Texture2D[13];
		// The first seven materials take the listed names; the rest are numbered by index, e.g. i
		// = 9 gives "block_9_material".
		for (int i = 0; i < 13; i++) {
			materials[i] = new Material { name = (i < names.Length ? names[i] : "block_" + i) + "_material" };
			defaultTextures[i] = new Texture2D(64, 64) { name = "default_" + i };
		}
		shapes = new GameObject[5];
		icons = new Texture[5];
		for (int i = 0; i < 5; i++) {
			shapes[i] = Make("shape_" + (i + 1) + "_prefab", null);
			GameObject model = Make("model", shapes[i].transform);
			model.AddComponent<MeshFilter>().mesh = new Mesh { name = "shape_" + (i + 1) + "_mesh" };
			model.AddComponent<MeshRenderer>();
			model.AddComponent<BoxCollider>();
			// Prefab takes the shape and its child model out of Engine.objects. That keeps them
			// out of searches and raycasts, and Load never destroys them, so they survive scene
			// changes as copy sources.
			Engine.Prefab(shapes[i]);
			icons[i] = new Texture2D(48, 48) { name = "shape_" + (i + 1) + "_icon" };
		}
		ball = Make("ball", null, "ball");
		ball.AddComponent<Rigidbody>();
		bomb = Make("bomb", null);
		bomb.AddComponent<Rigidbody>();
		Engine.Prefab(ball);
		Engine.Prefab(bomb);
		mixer = new AudioMixer { name = "Master" };
		// Load destroys every root object not kept by DontDestroyOnLoad, then calls the builder
		// registered under the scene's name.
		Engine.scenes["menu_scene"] = MenuScene;
		Engine.scenes["options_scene"] = OptionsScene;
		Engine.scenes["game_scene"] = GameScene;
		Engine.scenes["credits_scene"] = () => { };
		// The menu is built at once, but none of its scripts runs Start until the first
		// Engine.Frame.
		SceneManager.LoadScene("menu_scene");
	}

	/// <summary>
	/// A null parent makes a root object. The GameObject constructor has already registered the
	/// object with the engine.
	/// </summary>
	static GameObject Make(string name, Transform parent, string tag = "Untagged") {
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// Puts the component on a new child object of parent, not on parent itself.
	/// </summary>
	static T Add<T>(string name, Component parent) where T : Component, new() {
		return Make(name, parent.transform).AddComponent<T>();
	}

	static void MenuScene() {
		SettingsTransfer settings = Make("SettingsTransfer", null, "SettingsTransfer").AddComponent<SettingsTransfer>();
		settings.materials = materials;
		settings.defaultTextures = defaultTextures;
		MainMenu menu = Make("Canvas", null).AddComponent<MainMenu>();
		menu.updateText = Add<Text>("UpdateText", menu).gameObject;
		menu.login = Add<Button>("Login", menu);
		Add<Text>("Text", menu.login).text = "Login";
	}

	static void OptionsScene() {
		OptionsMenu o = Make("OptionsMenu", null).AddComponent<OptionsMenu>();
		o.gen = Add<Canvas>("General", o);
		o.vid = Add<Canvas>("Video", o);
		o.sou = Add<Canvas>("Sound", o);
		o.con = Add<Canvas>("Controls", o);
		// Only the General canvas starts enabled.
		o.vid.enabled = o.sou.enabled = o.con.enabled = false;
		o.fpsLimit = Add<InputField>("FpsLimit", o.gen);
		o.blockLimit = Add<InputField>("BlockLimit", o.gen);
		o.showFPS = Add<Toggle>("ShowFPS", o.gen);
		o.showBlock = Add<Toggle>("ShowBlock", o.gen);
		o.physicsQuality = Add<Slider>("PhysicsQuality", o.gen);
		o.experimentalPhysics = Add<Toggle>("ExperimentalPhysics", o.gen);
		o.texturePacks = Add<Dropdown>("TexturePacks", o.gen);
		o.texturePacks.captionText = Add<Text>("Label", o.texturePacks);
		o.texturePacks.options.Add(new Dropdown.OptionData("Default"));
		// The dropdown holds one option, "Default", and starts on it.
		o.texturePacks.value = 0;
		o.resolutionText = Add<Text>("Resolution", o.vid);
		o.qualityText = Add<Text>("Quality", o.vid);
		o.fullscreenToggle = Add<Toggle>("Fullscreen", o.vid);
		o.showVig = Add<Toggle>("Vignette", o.vid);
		o.showBlur = Add<Toggle>("MotionBlur", o.vid);
		o.showAA = Add<Toggle>("Antialiasing", o.vid);
		o.showAO = Add<Toggle>("AmbientOcclusion", o.vid);
		o.musicVolume = Add<Slider>("MusicVolume", o.sou);
		o.sfxVolume = Add<Slider>("SfxVolume", o.sou);
		o.mouseSensitivity = Add<Slider>("MouseSensitivity", o.con);
	}

	static void GameScene() {
		GameMenu pause = Make("GameMenu", null).AddComponent<GameMenu>();
		pause.menu = Add<Canvas>("PauseMenu", pause);
		Make("Audio", null).AddComponent<Audio>().masterMixer = mixer;
		GameObject[] terrains = { Make("terrain_0", null), Make("terrain_1", null) };
		// The first terrain's ground box is 100x1x100 and the second's is 20x1x20.
		Add<BoxCollider>("ground", terrains[0].transform).size = new Vector3(100, 1, 100);
		Add<BoxCollider>("ground", terrains[1].transform).size = new Vector3(20, 1, 20);
		// At local y -1 with height 1, each ground's top face lies at y -0.5.
		terrains[0].transform.GetChild(0).localPosition = terrains[1].transform.GetChild(0).localPosition = new Vector3(0, -1, 0);
		// Raycast skips inactive objects, so only terrain_0's ground can be hit until
		// CreateTerrain switches terrains.
		terrains[1].SetActive(false);
		GameObject marker = Make("Marker", null);
		marker.transform.eulerAngles = new Vector3(270, 0, 0);
		GameObject preview = Make("preview", marker.transform);
		// The preview shares shape_1's Mesh object itself, not a copy of it.
		preview.AddComponent<MeshFilter>().mesh = shapes[0].transform.GetChild(0).GetComponent<MeshFilter>().mesh;
		preview.AddComponent<MeshRenderer>();

		// The MainCamera tag is how Camera.main finds this camera.
		GameObject camera = Make("Main Camera", null, "MainCamera");
		camera.transform.position = new Vector3(0, 3, -6);
		camera.AddComponent<Camera>();
		camera.AddComponent<Movement>();
		camera.AddComponent<MouseLook>().pause = pause;
		Instantiation build = camera.AddComponent<Instantiation>();
		pause.instantiation = build;
		build.objectsToSpawnArray = shapes;
		build.materialToSpawnArray = materials;
		build.Marker = marker;
		build.ObjectThrow = ball;
		build.bombThrow = bomb;
		build.pause = pause;
		GuiDraw gui = camera.AddComponent<GuiDraw>();
		gui.selectedTex = new Texture2D(48, 48) { name = "selected_frame" };
		// One empty slot for each of the 13 materials.
		gui.texHolder = new Texture[materials.Length];
		gui.previewTexHolder = icons;
		gui.pause = pause;
		camera.AddComponent<CreateTerrain>().terrains = terrains;
		camera.AddComponent<PostProcessingBehaviour>();
		build.effect = camera.AddComponent<AudioSource>();
	}

	/// <summary>One line of input: sets the frame's keys and axes, presses and types, runs the frame.</summary>
	public static void Frame(string line) {
		List<string> keys = new List<string>();
		List<string> actions = new List<string>();
		Dictionary<string, float> axes = new Dictionary<string, float>();
		bool show = false;
		// Each word is sorted in turn. A dot before any '=' makes an action; a remaining '=' makes
		// an axis; "show" prints the screen; anything else is a held key. For "Mouse0 Mouse_X=0.5
		// OptionsMenu.showFPS=true", Mouse0 is held, axis "Mouse X" becomes 0.5 and the last word
		// is an action.
		foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			string[] pair = word.Split('=', 2);
			if (pair[0].Contains('.')) {
				actions.Add(word);
			} else if (pair.Length == 2) {
				// Words can't hold spaces, so '_' stands for a space in axis names. The invariant
				// culture makes "0.5" parse the same everywhere.
				axes[pair[0].Replace('_', ' ')] = float.Parse(pair[1], CultureInfo.InvariantCulture);
			} else if (word == "show") {
				show = true;
			} else {
				keys.Add(word);
			}
		}
		// Set moves the last frame's held keys to "before", so GetKeyDown is true only on the
		// first line that holds a key. To press it again, a line must first leave it out.
		Input.Set(keys, axes);
		// Actions run before the frame, so this frame's Update already sees their effects. An
		// action may also load a scene or quit.
		foreach (string action in actions) {
			Act(action);
		}
		if (Engine.quit) {
			return;
		}
		Engine.Frame();
		if (show) {
			// Show comes after the frame, so GUI.drawn holds what this frame's OnGUI drew.
			Show();
		}
	}

	// "Type.method", "Type.method:argument" or "Type.field=value" on the scene's component of that type.
	static void Act(string action) {
		// For "OptionsMenu.showFPS=true", pair is ["OptionsMenu.showFPS", "true"] and target is
		// ["OptionsMenu", "showFPS"].
		string[] pair = action.Split('=', 2);
		string[] target = pair[0].Split('.', 2);
		// Takes the first script whose class name matches, among objects active in the hierarchy
		// only.
		Object script = Array.Find(Object.FindObjectsOfType(typeof(MonoBehaviour)), s => s.GetType().Name == target[0]);
		if (script == null) {
			Console.WriteLine("No " + target[0] + " in " + Engine.scene);
			return;
		}
		if (pair.Length == 2) {
			// The field holds a UI control, and the value is set through that control's property.
			// A control of any other type is left unchanged.
			object control = script.GetType().GetField(target[1]).GetValue(script);
			if (control is InputField field) {
				field.text = pair[1];
			} else if (control is Toggle toggle) {
				toggle.isOn = bool.Parse(pair[1]);
			} else if (control is Slider slider) {
				slider.value = float.Parse(pair[1], CultureInfo.InvariantCulture);
			} else if (control is Dropdown dropdown) {
				dropdown.value = int.Parse(pair[1]);
			}
			return;
		}
		// "GameMenu.enablePhysics" calls with no arguments. A part after ':' is passed as one
		// string argument.
		string[] call = target[1].Split(':', 2);
		try {
			script.GetType().GetMethod(call[0]).Invoke(script, call.Length == 2 ? new object[] { call[1] } : null);
		} catch (TargetInvocationException e) {
			Engine.Report(e.InnerException);
		}
	}

	/// <summary>Prints the screen: the scene, its objects, what OnGUI drew, the cursor, time and mixer.</summary>
	public static void Show() {
		Console.WriteLine("scene " + Engine.scene);
		// Only roots are listed here; their children follow by recursion. Prefabs are not in
		// Engine.objects, so they never appear.
		foreach (GameObject g in Engine.objects) {
			if (g.transform.parent == null) {
				Show(g, "  ");
			}
		}
		foreach (string drawn in GUI.drawn) {
			Console.WriteLine("  drew " + drawn);
		}
		Console.WriteLine("  cursor " + Cursor.lockState + (Cursor.visible ? " visible" : " hidden") + "; time scale " + Value(Time.timeScale) + ", fixed step " + Value(Time.fixedDeltaTime));
		// The mixer line appears only once both musicVol and sfxVol have been set.
		if (mixer.GetFloat("musicVol", out float music) && mixer.GetFloat("sfxVol", out float sfx)) {
			Console.WriteLine("  mixer musicVol " + Value(music) + ", sfxVol " + Value(sfx));
		}
	}

	static void Show(GameObject g, string indent) {
		// An inactive object hides its whole subtree.
		if (!g.activeSelf) {
			return;
		}
		Console.WriteLine(indent + g.name + " at " + g.transform.position + " rotation " + g.transform.eulerAngles);
		foreach (Component c in g.GetComponents<Component>()) {
			if (!(c is Transform)) {
				Console.WriteLine(indent + "  " + c.GetType().Name + " " + Fields(c));
			}
		}
		for (int i = 0; i < g.transform.childCount; i++) {
			Show(g.transform.GetChild(i).gameObject, indent + "    ");
		}
	}

	// Public fields of plain types, the engine's parts' objects by name, their set-able properties
	// (reading a renderer's material would make its copy, so sharedMaterial stands for it).
	static string Fields(object o) {
		List<string> parts = new List<string>();
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			object v = f.GetValue(o);
			string value = Value(v);
			// Scripts show their plain values; a switch that is on goes without saying.
			if (value != null && !(o is MonoBehaviour && v is Object) && !(o is Behaviour && f.Name == "enabled" && v is true)) {
				parts.Add(f.Name + "=" + value);
			}
		}
		foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
			// Object's name is already printed, so it is excluded. The gameObject property has an
			// internal setter, so IsPublic leaves it out.
			if (p.SetMethod != null && p.SetMethod.IsPublic && p.DeclaringType != typeof(Object) && p.Name != "material") {
				parts.Add(p.Name + "=" + Value(p.GetValue(o)));
			}
		}
		return string.Join(" ", parts);
	}

	static string Value(object v) {
		// Case order matters. Component comes before Object so a component shows its owner and
		// position. String comes before IEnumerable so text is quoted rather than dropped.
		switch (v) {
			case null:
				return "null";
			case Component c:
				return c.gameObject.name + " at " + c.transform.position;
			case Object obj:
				return obj.name;
			case string s:
				return "\"" + s + "\"";
			case float f:
				// For example, 0.02 prints as "0.02" and 1/3 as "0.3333".
				return f.ToString("0.####", CultureInfo.InvariantCulture);
			case Vector3 _:
			case bool _:
			case int _:
			case Enum _:
				return v.ToString();
			case System.Collections.IEnumerable _:
				return null;
			default:
				// Other values such as Rect or a post-processing profile print their own fields
				// recursively inside braces.
				return "{" + Fields(v) + "}";
		}
	}
}
