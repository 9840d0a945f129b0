// Stand-in for the Unity engine's rendering, screen and GUI (UnityEngine, UnityEngine.Rendering),
// with only the members that the game's scripts and the example host call. Nothing is drawn:
// materials keep their textures, renderers their material and switch, and GUI calls are recorded
// as lines of text for the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG's header (its IHDR chunk); the pixels are not kept.</summary>
		public bool LoadImage(byte[] data) {
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') {
				return false;
			}
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Material : Object {
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material() {
		}

		public Material(Material source) {
			name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public void SetTexture(string name, Texture texture) {
			textures[name] = texture;
		}

		public Texture GetTexture(string name) {
			return textures.TryGetValue(name, out Texture texture) ? texture : null;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		bool ownCopy;

		/// <summary>The first read after an assignment makes the renderer's own copy, "name (Instance)".</summary>
		public Material material {
			get {
				if (!ownCopy && sharedMaterial != null) {
					sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					ownCopy = true;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				ownCopy = false;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class Mesh : Object {
	}

	public class MeshFilter : Component {
		public Mesh mesh;
		public Mesh sharedMesh => mesh;
	}

	public class Canvas : Behaviour {
	}

	public class Camera : Behaviour {
		/// <summary>The camera of the object tagged MainCamera.</summary>
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

		/// <summary>A 60 degree vertical view at the screen's aspect; the centre is the forward.</summary>
		public Ray ViewportPointToRay(Vector3 point) {
			float h = MathF.Tan(MathF.PI / 6);
			return new Ray(transform.position, transform.Rotate(new Vector3((point.x * 2 - 1) * h * Screen.width / Screen.height, (point.y * 2 - 1) * h, 1)));
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString() => "(" + x + ", " + y + ", " + width + "x" + height + ")";
	}

	public enum ScaleMode {
		ScaleToFit
	}

	public static class GUI {
		/// <summary>What OnGUI drew in the last frame.</summary>
		public static readonly List<string> drawn = new List<string>();

		public static void Label(Rect position, string text) {
			drawn.Add("label " + position + " \"" + text + "\"");
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) {
			drawn.Add("texture " + position + " " + (image == null ? "none" : image.name + " " + image.width + "x" + image.height));
		}
	}

	public static class Graphics {
		public static Rendering.GraphicsTier activeTier;
	}

	public static class Resources {
		public static void UnloadUnusedAssets() {
		}
	}

	public static class Screen {
		public static int width, height;
		public static bool fullScreen;

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings {
		static int level;
		public static int GetQualityLevel() => level;

		public static void SetQualityLevel(int index) {
			level = index;
		}
	}

	public enum CursorLockMode {
		None,
		Locked
	}

	public static class Cursor {
		public static CursorLockMode lockState;
		public static bool visible;
	}
}

namespace UnityEngine.Rendering {
	public enum GraphicsTier {
		Tier1
	}
}
